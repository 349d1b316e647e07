/*
 * Reads a photo library SQLite database and turns its rows into folder, favorite-folder and photo
 * records. Each public getter runs one of the SQL constants through a SqliteHelper and loads the
 * rows into the private PrimaryKey, AlbumInfo or PhotoInfo holders. The holders' Fill overloads
 * then translate kind and saved-type codes into categories, album types and media types. The
 * version passed in picks the album query and the uid format: major version 8 and above take one
 * form, and older or null versions take the other. Album-membership queries need super ids from
 * Z_PRIMARYKEY, which InitPrimaryKeys loads lazily and caches in fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data.SQLite;
using System.Drawing;
using System.Data;
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Common.IO;
using ZALRELIN.Common.Data;
using WUL;
using ZALRELIN.Device.iCloudBackup;

namespace ZALRELIN.Device.Base.Photos
{
    using Localization = WUL.Localization;

    class PhotoDB5 : IPhotoDB, IDisposable
    {
        #region PrimaryKey record
        /// <summary>
        /// A row of Z_PRIMARYKEY. InitPrimaryKeys finds rows by name and keeps their super value,
        /// which later builds the join-table and column names for album membership.
        /// </summary>
        private class PrimaryKey
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public string name;
            [Obfuscation]
            public int super;
            [Obfuscation]
            public int max;


        }
        #endregion

        #region AlbumInfo record
        /// <summary>
        /// One album row from QueryAlbums. uid and keyphotouid are untyped because ValueToGuid
        /// accepts bytes, text or a Guid, depending on how the database stores them.
        /// </summary>
        private class AlbumInfo
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public object uid;
            [Obfuscation]
            public AlbumKind kind;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public int photocount;
            [Obfuscation]
            public int keyphoto;
            [Obfuscation]
            public object keyphotouid;

            /// <summary>
            /// Only the Camera, SharedStream, MyStream and PhotoLib kinds become Real albums. Every
            /// other kind, including User and Face, becomes Virtual, and GetAlbums drops it.
            /// </summary>
            public void Fill(IOSPhotoFolderRecord record)
            {
                record.id = this.id;
                record.uid = ValueToGuid(this.uid);
                record.title = this.title;
                record.keyPhotoId = ValueToGuid(this.keyphotouid);
                switch (this.kind)
                {
                    case AlbumKind.Camera:
                        record.category = MediaFolderCategory.CameraRoll;
                        record.albumType = AlbumType.Real;
                        // The Camera album's stored title is replaced by localized text. My Photo
                        // Stream is treated the same way below.
                        record.title = Localization.ML.GetText("INF_PhotoCameraRoll", "Camera Roll");
                        break;
                    case AlbumKind.SharedStream:
                        record.category = MediaFolderCategory.SharedStream;
                        record.albumType = AlbumType.Real;
                        break;
                    case AlbumKind.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        record.albumType = AlbumType.Real;
                        record.title = Localization.ML.GetText("INF_PhotoStream", "My Photo Stream");
                        break;
                    case AlbumKind.PhotoLib:
                        // A library album read from the database gets id 0. The library folder
                        // that GetAlbums builds itself uses PHOTOLIB_ID (-1) instead.
                        record.id = 0;
                        record.category = MediaFolderCategory.User;
                        record.albumType = AlbumType.Real;
                        break;
                    default:
                        record.albumType = AlbumType.Virtual;
                        record.category = MediaFolderCategory.Virtual;
                        break;
                }
            }

            /// <summary>
            /// Mirrors the other Fill. Generic, Event, Face and User become Virtual with a matching
            /// subClass, and every other kind becomes Real so that GetFavoriteAlbums leaves it out.
            /// For example, ZKIND 1551 maps to Event, Virtual, and is kept.
            /// </summary>
            public void Fill(IOSFavoriteFolderRecord record)
            {
                record.id = this.id;
                record.uid = ValueToGuid(this.uid);
                record.title = this.title;
                record.keyPhotoId = ValueToGuid(this.keyphotouid);
                switch (this.kind)
                {
                    case AlbumKind.Generic:
                        record.category = MediaFolderCategory.User;
                        record.subClass = FavoriteSubClass.Generic;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.Event:
                        record.category = MediaFolderCategory.User;
                        record.subClass = FavoriteSubClass.Event;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.Face:
                        record.category = MediaFolderCategory.User;
                        record.subClass = FavoriteSubClass.Face;
                        record.albumType = AlbumType.Virtual;
                        break;
                    case AlbumKind.User:
                        record.category = MediaFolderCategory.User;
                        record.subClass = FavoriteSubClass.None;
                        record.albumType = AlbumType.Virtual;
                        break;
                    default:
                        record.albumType = AlbumType.Real;
                        record.category = MediaFolderCategory.Virtual;
                        record.subClass = FavoriteSubClass.None;
                        break;
                }
            }
        }
        #endregion

        #region PhotoInfo record
        /// <summary>
        /// One asset row joined with its additional attributes. The query rounds createdtime and
        /// modifiedtime before they arrive here, and width, height and filesize come from the
        /// joined table.
        /// </summary>
        private class PhotoInfo
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public object uid;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string filename;
            [Obfuscation]
            public string directory;
            [Obfuscation]
            public long filesize;
            [Obfuscation]
            public AssetKind kind;
            [Obfuscation]
            public double createdtime;
            [Obfuscation]
            public double modifiedtime;
            [Obfuscation]
            public AssetType assetype;
            [Obfuscation]
            public int thumbnailIndex;
            [Obfuscation]
            public byte[] locationdata;
            [Obfuscation]
            public int width;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int complete;
            [Obfuscation]
            public double duration;

            public void Fill(IOSPhotoRecord record)
            {
                record.id = this.id;
                record.uid = ValueToGuid(this.uid);
                record.Title = this.title;
                record.FileName = this.filename;
                // A null or empty title falls back to the file name without its extension; for
                // example, IMG_0001.JPG gives IMG_0001.
                if (string.IsNullOrEmpty(record.Title))
                {
                    record.Title = Path.GetFileNameWithoutExtension(filename);
                }
                record.Path = UnixPath.Combine(this.directory, this.filename);
                // The dot is trimmed, so IMG_0001.JPG gives JPG.
                record.Extension = Path.GetExtension(this.filename).TrimStart('.');
                // The rounded numeric values are handed to DateTimeUtils.DateTimeFrom2001 for both
                // timestamps.
                record.AddedTime = DateTimeUtils.DateTimeFrom2001(this.createdtime);
                record.ModifiedTime = DateTimeUtils.DateTimeFrom2001(this.modifiedtime);
                record.Size = this.filesize;
                record.thumbnailindex = this.thumbnailIndex;
                record.resolution = new Size(this.width, this.height);
                record.duration = this.duration;

                // The location blob is accepted only at exactly 16 bytes: latitude is the double
                // at offset 0 and longitude the double at offset 8, both read in the machine's
                // byte order.
                if (this.locationdata != null && this.locationdata.Length == 16)
                {
                    record.latitude = BitConverter.ToDouble(this.locationdata, 0);
                    record.longitude = BitConverter.ToDouble(this.locationdata, 8);
                }
                else
                {
                    // PositiveInfinity in both coordinates marks a location that is missing or the
                    // wrong size.
                    record.latitude = double.PositiveInfinity;
                    record.longitude = double.PositiveInfinity;
                }

                // Kinds other than 0 and 1 leave MediaType at the value the new record already
                // holds.
                switch (this.kind)
                {
                    case AssetKind.Video:
                        record.MediaType = MediaType.Video;
                        break;
                    case AssetKind.Photo:
                        record.MediaType = MediaType.Image;
                        break;
                }

                record.StoreMedium = StoreMedium.iOS;
            }

            /// <summary>
            /// Builds a membership entry rather than a full photo. mediaId links the entry to the
            /// asset's uid, and the saved asset type picks the category.
            /// </summary>
            public void Fill(IOSFavoriteItemRecord record)
            {
                // A new random id is made on every call, so the same asset gets a different item
                // id each time GetPhotos runs.
                record.id = Guid.NewGuid().ToString();
                record.mediaId = ValueToGuid(this.uid);
                // None (0) and any unlisted saved type fall back to the User category.
                switch (this.assetype)
                {
                    case AssetType.PhotoLib:
                        record.category = MediaFolderCategory.User;
                        break;
                    case AssetType.Camera:
                        record.category = MediaFolderCategory.CameraRoll;
                        break;
                    case AssetType.MyStream:
                        record.category = MediaFolderCategory.MyStream;
                        break;
                    case AssetType.ShareStream:
                        record.category = MediaFolderCategory.SharedStream;
                        break;
                    default:
                        record.category = MediaFolderCategory.User;
                        break;
                }
            }
        }
        #endregion

        #region private data
        /// <summary>
        /// Id of the library folder that GetAlbums inserts when the database has no PhotoLib album.
        /// </summary>
        private const int PHOTOLIB_ID = -1;
        private readonly Guid LIBPHOTO_STARTUID = new Guid("00000000-0000-0000-0000-000000000200");
        /// <summary>
        /// Uid given to that synthesized library folder.
        /// </summary>
        private readonly Guid LIBALBUM_GUID = new Guid("00000000-0000-0000-0000-000000000064");

        private SqliteHelper connection;
        private string dbPath;
        /// <summary>
        /// Null until InitPrimaryKeys first runs against an existing file. Once set, it stops
        /// InitPrimaryKeys from reloading.
        /// </summary>
        private List<PrimaryKey> primaryKeys;
        /// <summary>
        /// Z_SUPER values for the Album, FaceAlbum and Asset entities. Each stays 0 when its row is
        /// missing or the file does not exist.
        /// </summary>
        private int albumsuper;
        private int facealbumsuper;
        private int assetsuper;
        /// <summary>
        /// A null version, or a major version below 8, selects the older album query and the
        /// byte-form uid lookup in GetPhoto.
        /// </summary>
        private Version version;
        #endregion

        #region private method
        /// <summary>
        /// Stores the path and version and creates the SqliteHelper that every query goes through.
        /// </summary>
        public PhotoDB5(string dbPath, Version version)
        {
            this.version = version;
            this.dbPath = dbPath;
            connection = new SqliteHelper(dbPath, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Finds the database inside the backup by a fixed file key and passes a null version, so
        /// this instance uses the pre-8 query and uid forms.
        /// </summary>
        public PhotoDB5(IIOSBackupStorage backupInfo)
            : this(backupInfo.GetBackupFile("12b144c0bd44f2b3dffd9186d3f9c05b917cee25").FullName, null)
        {
        }

        /// <summary>
        /// Dispose(false) does nothing, so the finalizer never touches the connection, which may
        /// already have been finalized itself.
        /// </summary>
        ~PhotoDB5()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose closes the connection.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Runs once the file exists. For example, rows (FaceAlbum, super 20) and (Asset, super 22)
        /// set facealbumsuper to 20 and assetsuper to 22. If the file is missing, nothing loads and
        /// the next call tries again.
        /// </summary>
        private void InitPrimaryKeys()
        {
            if (Exists && primaryKeys == null)
            {
                primaryKeys = GetPrimaryKeys();
                
                PrimaryKey pk = primaryKeys.Find(IsAlbumKey);
                if (pk != null)
                {
                    albumsuper = pk.super;
                }
                pk = primaryKeys.Find(IsFaceAlbumKey);
                if (pk != null)
                {
                    facealbumsuper = pk.super;
                }
                pk = primaryKeys.Find(IsAssetKey);
                if (pk != null)
                {
                    assetsuper = pk.super;
                }
            }
        }

        /// <summary>
        /// Names are compared ignoring case under the current culture, so "album" also matches.
        /// </summary>
        private bool IsAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Album", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsFaceAlbumKey(PrimaryKey key)
        {
            return string.Equals(key.name, "FaceAlbum", StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsAssetKey(PrimaryKey key)
        {
            return string.Equals(key.name, "Asset", StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion

        #region public method
        public bool Exists
        {
            get
            {
                return File.Exists(dbPath);
            }
        }

        /// <summary>
        /// Counts every ZGENERICASSET row, whatever its kind or saved type.
        /// </summary>
        public int GetPhotoCount()
        {
            return connection.ExecuteIntScalar(selectPhotoCountSql);
        }

        public long GetAllPhotoSize()
        {
            // ifnull turns an empty table, or a table of only null sizes, into 0 instead of a null
            // result.
            return Convert.ToInt64(connection.ExecuteScalar("select ifnull(sum(ZORIGINALFILESIZE), 0) from ZADDITIONALASSETATTRIBUTES"));
        }

        /// <summary>
        /// Returns Real albums in query order. If no PhotoLib row exists, a library folder is built
        /// and placed first.
        /// </summary>
        public IList<IOSPhotoFolderRecord> GetAlbums()
        {
            List<IOSPhotoFolderRecord> albums = new List<IOSPhotoFolderRecord>();
            // get camera roll.
            IOSPhotoFolderRecord camera = null;
            // get photo lib
            IOSPhotoFolderRecord lib = null;

            IList<AlbumInfo> items = QueryAlbums();
            foreach (AlbumInfo info in items)
            {
                IOSPhotoFolderRecord record = new IOSPhotoFolderRecord();
                info.Fill(record);
                if (record.albumType == AlbumType.Real)
                {
                    albums.Add(record);
                }

                switch (info.kind)
                {
                    case AlbumKind.Camera:
                        camera = record;
                        break;
                    case AlbumKind.PhotoLib:
                        // A PhotoLib row with no title gets the localized library name. Otherwise
                        // the title set by Fill is kept.
                        if (string.IsNullOrEmpty(record.title))
                        {
                            record.title = Localization.ML.GetText("INF_PhotoLibrary", "Photo Library");
                        }
                        lib = record;
                        break;
                }
            }

            // The synthesized folder uses PHOTOLIB_ID and LIBALBUM_GUID, so callers can tell it
            // apart from a stored library album, which has id 0.
            if (lib == null)
            {
                lib = new IOSPhotoFolderRecord(PHOTOLIB_ID, this.LIBALBUM_GUID.ToString(), Localization.ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.User, AlbumType.Real);
                //insert in first
                albums.Insert(0, lib);
            }

            return albums;
        }

        /// <summary>
        /// Runs the same album query as GetAlbums but keeps only rows that the favorite Fill marks
        /// Virtual.
        /// </summary>
        public IList<IOSFavoriteFolderRecord> GetFavoriteAlbums()
        {
            List<IOSFavoriteFolderRecord> albums = new List<IOSFavoriteFolderRecord>();
            IList<AlbumInfo> items = QueryAlbums();
            foreach (AlbumInfo info in items)
            {
                IOSFavoriteFolderRecord record = new IOSFavoriteFolderRecord();
                info.Fill(record);
                if (record.albumType == AlbumType.Virtual)
                {
                    albums.Add(record);
                }
            }
            return albums;
        }

        public IList<IOSPhotoRecord> GetPhotos(PhotoFolder folder)
        {
            List<IOSPhotoRecord> photos = new List<IOSPhotoRecord>();
            IList<PhotoInfo> items = QueryPhotos(folder);
            foreach (PhotoInfo info in items)
            {
                IOSPhotoRecord record = new IOSPhotoRecord();
                info.Fill(record);
                photos.Add(record);
            }
            return photos;
        }

        /// <summary>
        /// Each asset becomes a membership entry with a new random id, not a full photo record.
        /// </summary>
        public IList<IOSFavoriteItemRecord> GetPhotos(FavoriteFolder folder)
        {
            List<IOSFavoriteItemRecord> photos = new List<IOSFavoriteItemRecord>();
            IList<PhotoInfo> items = QueryPhotos(folder);
            foreach (PhotoInfo info in items)
            {
                IOSFavoriteItemRecord record = new IOSFavoriteItemRecord();
                info.Fill(record);
                photos.Add(record);
            }
            return photos;
        }

        /// <summary>
        /// For major version 8 and above, the uid is matched as upper-case text; otherwise it is
        /// matched as the bytes from GuidHelper.GetBytes, and a null version takes the byte path.
        /// Only the first matching row is used, and no match returns null.
        /// </summary>
        public IOSPhotoRecord GetPhoto(Guid uid)
        {
            object id;
            if (version != null && version.Major >= 8)
            {
                id = uid.ToString().ToUpper();
            }
            else
            {
                id = GuidHelper.GetBytes(uid);
            }
            List<PhotoInfo> items = connection.ExecuteDataList<PhotoInfo>(selectPhotoByZUUIDSql,
                             new SQLiteParameter("@id", id));
            if (items != null && items.Count > 0)
            {
                IOSPhotoRecord record = new IOSPhotoRecord();
                items[0].Fill(record);
                return record;
            }
            return null;
        }

        private IList<AlbumInfo> QueryAlbums()
        {
            // The major-8 query also leaves out albums whose ZTRASHEDSTATE isn't 0.
            if (version != null && version.Major >= 8)
            {
                return connection.ExecuteDataList<AlbumInfo>(selectIOS8AlbumsSql);
            }
            else
            {
                return connection.ExecuteDataList<AlbumInfo>(selectAlbumsSql);
            }
        }

        /// <summary>
        /// The User category lists assets whose ZSAVEDASSETTYPE is 256 (AssetType.PhotoLib, 0x100).
        /// Virtual lists those with 0. Any other category falls through to the album-membership
        /// query by folder.IntId.
        /// </summary>
        private IList<PhotoInfo> QueryPhotos(PhotoFolder folder)
        {
            switch (folder.Category)
            {
                case MediaFolderCategory.User:
                    return connection.ExecuteDataList<PhotoInfo>(selectAlbumPhotosSql,
                        new SQLiteParameter("@savedassettype", (int)AssetType.PhotoLib));

                case MediaFolderCategory.Virtual:
                    return connection.ExecuteDataList<PhotoInfo>(selectAlbumPhotosSql,
                        new SQLiteParameter("@savedassettype", (int)AssetType.None));
            }
            return QueryPhotos(folder.IntId);
        }

        /// <summary>
        /// The super ids are formatted into the SQL text because they name a table and its columns,
        /// which a parameter cannot do. With facealbumsuper 20 and assetsuper 22, the query joins
        /// Z_20ASSETS on Z_22ASSETS and filters on Z_20ALBUMS. If no keys were loaded, both ids are
        /// 0.
        /// </summary>
        private IList<PhotoInfo> QueryPhotos(int albumId)
        {
            InitPrimaryKeys();
            object id = albumId;
            return connection.ExecuteDataList<PhotoInfo>(string.Format(selectUserAlbumPhotosSql, facealbumsuper, assetsuper),
                       new SQLiteParameter("@id", id));
        }

        private IList<PhotoInfo> QueryPhotos(FavoriteFolder folder)
        {
            return QueryPhotos(folder.IntId);

        }

        private List<PrimaryKey> GetPrimaryKeys()
        {
            return connection.ExecuteDataList<PrimaryKey>(selectPrimaryKeySql);
        }

        /// <summary>
        /// Converts a stored uid to Guid text. Byte arrays go through GuidHelper.Parse, strings
        /// through the Guid constructor, and Guid values are used directly. Null or any other type
        /// yields Guid.Empty's text.
        /// </summary>
        private static string ValueToGuid(object value)
        {
            if (value is byte[])
            {
                return GuidHelper.Parse((byte[])value).ToString();
            }
            else if (value is string)
            {
                // A string that isn't a valid GUID makes the constructor throw FormatException,
                // and nothing here catches it.
                return new Guid((string)value).ToString();
            }
            else if (value is Guid)
            {
                return ((Guid)value).ToString();
            }
            else
            {
                return Guid.Empty.ToString();
            }
        }
        #endregion

        #region sql
        /// <summary>
        /// The aliases id, name, max and super give the result columns the PrimaryKey field names.
        /// </summary>
        private const string selectPrimaryKeySql = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";

        private const string selectPhotoCountSql = "select count(*) as count from ZGENERICASSET";

        private const string selectAlbumFieldsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid";

        private const string selectAlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album" +
                                               " left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK";

        /// <summary>
        /// The same as selectAlbumsSql plus the trashed-state filter.
        /// </summary>
        private const string selectIOS8AlbumsSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album" +
                                               " left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK" + " where album.ZTRASHEDSTATE = 0";

        private const string selectPhotoFieldsSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex," +
                                                    " ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration";

        private const string selectPhotoFromSql = " from ZGENERICASSET as asset" +
                                                  " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

        private const string selectPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex," +
                                               " ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset" +
                                               " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";

        /// <summary>
        /// Filters on the saved asset type and returns rows in ascending Z_PK order.
        /// </summary>
        private const string selectAlbumPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex," +
                                                    " ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset" +
                                                    " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC";

        private const string selectPhotoByZUUIDSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex," +
                                                     " ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset" +
                                                     " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id";

        private const string selectUserAlbumPhotosSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex," +
                                                    " ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration" +
                                                    " from ZGENERICASSET as asset" +
                                                    " left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET" +
                                                    " left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ";
        #endregion

        #region enum

        #region AlbumKind enum
        /// <summary>
        /// Values of the album ZKIND column. Each Fill method decides from them whether an album is
        /// Real or Virtual.
        /// </summary>
        private enum AlbumKind : int
        {
            Unknown = -1,
            None = 0,
            User = 2,
            Face = 15,
            Camera = 1000,
            Generic = 1550,
            Event = 1551,
            MyStream = 1500,
            SharedStream = 1505,
            PhotoLib = 1552,
        }
        #endregion

        #region AssetType enum
        /// <summary>
        /// Values of the asset ZSAVEDASSETTYPE column. PhotoLib is 0x100, which is 256.
        /// </summary>
        private enum AssetType : int
        {
            None = 0,
            MyStream = 2,
            Camera = 3,
            ShareStream = 4,
            PhotoLib = 0x100
        }
        #endregion

        #region AssetKind enum
        /// <summary>
        /// Values of the asset ZKIND column. Fill maps 0 to images and 1 to videos.
        /// </summary>
        private enum AssetKind : int
        {
            Photo = 0,
            Video = 1,
        }
        #endregion

        #endregion
    }

}
