using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

using ZALRELIN.Device;

namespace A {
    internal class NPE : BPE, IDisposable {
        private ZKK database;
        private string databasePath;
        private List<PrimaryKeyRow> primaryKeys;

        private int baseEntityId;
        private int albumEntityId;
        private int assetEntityId;

        private Version iosVersion;

        private const int NoId = -1;
        private const string PrimaryKeySql = "select Z_ENT as id, Z_NAME as name, Z_MAX as max, Z_SUPER as super from Z_PRIMARYKEY";
        private const string AssetCountSql = "select count(*) as count from ZGENERICASSET";
        private const string AlbumSelectSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid";
        private const string AlbumSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK";
        private const string UntrashedAlbumSql = "select album.Z_PK as id, album.ZUUID as uid, album.ZKIND as kind, album.ZCACHEDCOUNT as photocount, album.ZTITLE as title, album.ZKEYASSET as keyphoto, asset.ZUUID as keyphotouid from ZGENERICALBUM as album left join ZGENERICASSET as asset on album.ZKEYASSET=asset.Z_PK where album.ZTRASHEDSTATE = 0";
        private const string AssetSelectSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration";
        private const string AssetFromSql = " from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
        private const string AssetSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET";
        private const string AssetsBySavedTypeSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where asset.ZSAVEDASSETTYPE = @savedassettype order by asset.Z_PK ASC";
        private const string AssetByUidSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET where [ZUUID] = @id";
        private const string AssetsByAlbumSql = "select asset.Z_PK as id, ZUUID as uid, ZKIND as kind, ZDIRECTORY as directory, ZFILENAME as filename, ZTHUMBNAILINDEX as thumbnailindex, ROUND(asset.ZDATECREATED) as createdtime, ROUND(asset.ZMODIFICATIONDATE) as modifiedtime,  ZSAVEDASSETTYPE as assetype, ZCOMPLETE as complete, addasset.ZORIGINALFILESIZE as filesize, asset.ZLOCATIONDATA as locationdata, addasset.ZORIGINALWIDTH as width, addasset.ZORIGINALHEIGHT as height, ZDURATION as duration from ZGENERICASSET as asset left join ZADDITIONALASSETATTRIBUTES as addasset on asset.Z_PK = addasset.ZASSET left join Z_{0}ASSETS as assets on assets.Z_{1}ASSETS = asset.Z_PK where assets.Z_{0}ALBUMS = @id order by asset.Z_PK ASC ";
        private readonly Guid otherAlbumGuid = new Guid(DTE.I(27720));
        private readonly Guid cameraRollGuid = new Guid(DTE.I(27793));

        public NPE(Version version, string path) {
            iosVersion = version;
            databasePath = path;
            database = new ZKK(path, SQLiteDateFormats.Ticks, DateTimeKind.Unspecified);
        }

        ~NPE() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                database.I();
            }
        }

        private void LoadPrimaryKeys() {
            if (this.I && primaryKeys == null) {
                primaryKeys = LoadPrimaryKeyRows();
                if (primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsBaseEntity)) != null) {
                    baseEntityId = primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsBaseEntity)).super;
                }
                if (primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsAlbumEntity)) != null) {
                    albumEntityId = primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsAlbumEntity)).super;
                }
                if (primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsAssetEntity)) != null) {
                    assetEntityId = primaryKeys.Find(new Predicate<PrimaryKeyRow>(IsAssetEntity)).super;
                }
            }
        }

        private bool IsBaseEntity(PrimaryKeyRow row) {
            return string.Equals(row.name, DTE.I(22470), StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsAlbumEntity(PrimaryKeyRow row) {
            return string.Equals(row.name, DTE.I(22481), StringComparison.CurrentCultureIgnoreCase);
        }

        private bool IsAssetEntity(PrimaryKeyRow row) {
            return string.Equals(row.name, DTE.I(22500), StringComparison.CurrentCultureIgnoreCase);
        }

        public bool I {
            get {
                return File.Exists(databasePath);
            }
        }

        public int Z() {
            return database.Z(DTE.I(22511), DUE.I(0));
        }

        public IList<VOE.UOE> AB() {
            List<VOE.UOE> list = new List<VOE.UOE>();
            VOE.UOE videosAlbum = null;
            VOE.UOE cameraRollAlbum = null;
            IList<AlbumRow> rows = LoadAlbums();
            foreach (AlbumRow current in rows) {
                VOE.UOE album = new VOE.UOE();
                current.I(album);
                if (album.kf == CPE.I) {
                    list.Add(album);
                }
                switch (current.kind) {
                case AlbumKind.Videos:
                    videosAlbum = album;
                    continue;
                case AlbumKind.CameraRoll:
                    if (string.IsNullOrEmpty(album.kd)) {
                        album.kd = BJN.I(DTE.I(22351), DTE.I(22384));
                    }
                    cameraRollAlbum = album;
                    continue;
                default:
                    continue;
                }
            }
            if (cameraRollAlbum == null) {
                cameraRollAlbum = new VOE.UOE(-1, cameraRollGuid, BJN.I(DTE.I(22351), DTE.I(22384)), EYH.Photos, CPE.I);
                list.Insert(0, cameraRollAlbum);
            }
            return list;
        }

        public IList<POE.OOE> BB() {
            List<POE.OOE> list = new List<POE.OOE>();
            IList<AlbumRow> rows = LoadAlbums();
            foreach (AlbumRow current in rows) {
                POE.OOE folder = new POE.OOE();
                current.I(folder);
                if (folder.jr == CPE.Z) {
                    list.Add(folder);
                }
            }
            return list;
        }

        public IList<YOE.XOE> CB(VOE album) {
            List<YOE.XOE> list = new List<YOE.XOE>();
            IList<AssetRow> rows = QueryAssets(album);
            foreach (AssetRow current in rows) {
                YOE.XOE item = new YOE.XOE();
                current.I(item);
                list.Add(item);
            }
            return list;
        }

        public IList<SOE.ROE> CB(POE folder) {
            List<SOE.ROE> list = new List<SOE.ROE>();
            IList<AssetRow> rows = QueryAssets(folder);
            foreach (AssetRow current in rows) {
                SOE.ROE item = new SOE.ROE();
                current.I(item);
                list.Add(item);
            }
            return list;
        }

        public YOE.XOE DB(Guid uid) {
            object commandParameterValue;
            if (iosVersion.Major >= 8) {
                commandParameterValue = uid.ToString().ToUpper();
            } else {
                commandParameterValue = COK.Z(uid);
            }
            List<AssetRow> list = database.I<AssetRow>(DTE.I(22598), new SQLiteParameter[] {
				new SQLiteParameter(DTE.I(23754), commandParameterValue)
			});
            if (list == null || list.Count <= 0) {
                return null;
            }
            YOE.XOE item = new YOE.XOE();
            list[0].I(item);
            return item;
        }

        private IList<AlbumRow> LoadAlbums() {
            if (iosVersion.Major >= 8) {
                return database.I<AlbumRow>(DTE.I(23761));
            }
            return database.I<AlbumRow>(DTE.I(24361));
        }

        private IList<AssetRow> QueryAssets(VOE album) {
            switch (album.Category) {
            case EYH.Photos:
                return database.I<AssetRow>(DTE.I(24901), new SQLiteParameter[] {
					new SQLiteParameter(DTE.I(26157), 256)
				});
            case EYH.None:
                return database.I<AssetRow>(DTE.I(24901), new SQLiteParameter[] {
					new SQLiteParameter(DTE.I(26157), DbType.AnsiString)
				});
            default:
                return QueryAlbumAssets(album.NHB);
            }
        }

        private IList<AssetRow> QueryAlbumAssets(int albumId) {
            LoadPrimaryKeys();
            return database.I<AssetRow>(string.Format(DTE.I(26188), albumEntityId, assetEntityId), new SQLiteParameter[] {
				new SQLiteParameter(DTE.I(23754), albumId)
			});
        }

        private IList<AssetRow> QueryAssets(POE folder) {
            return QueryAlbumAssets(folder.NHB);
        }

        private List<PrimaryKeyRow> LoadPrimaryKeyRows() {
            return database.I<PrimaryKeyRow>(DTE.I(27550));
        }

        private static Guid ToGuid(object value) {
            if (value is string) {
                return COK.I((string) value);
            }
            if (value is byte[]) {
                return new Guid((byte[]) value);
            }
            if (value is Guid) {
                return (Guid) value;
            }
            return Guid.Empty;
        }

        private class PrimaryKeyRow {
            public int id;
            public string name;
            public int super;
            public int max;
        }

        private class AlbumRow {
            public int id;
            public object uid;
            public AlbumKind kind;
            public string title;
            public int photocount;
            public int keyphoto;
            public object keyphotouid;

            public void I(VOE.UOE album) {
                album.I = id;
                album.kc = ToGuid(uid);
                album.kd = title;
                album.Z = ToGuid(keyphotouid);

                switch (kind) {
                case AlbumKind.Videos:
                    album.ke = EYH.Videos;
                    album.kf = CPE.I;
                    album.kd = BJN.I(DTE.I(27866), DTE.I(27905));
                    break;
                case AlbumKind.Favorites:
                    album.ke = EYH.Favorites;
                    album.kf = CPE.I;
                    break;
                case AlbumKind.Selfies:
                    album.ke = EYH.Selfies;
                    album.kf = CPE.I;
                    album.kd = BJN.I(DTE.I(27928), DTE.I(27959));
                    break;
                case AlbumKind.CameraRoll:
                    album.I = 0;
                    album.ke = EYH.Photos;
                    album.kf = CPE.I;
                    break;
                default:
                    album.kf = CPE.Z;
                    album.ke = EYH.None;
                    break;
                }
            }

            public void I(POE.OOE folder) {
                folder.I = id;
                folder.jo = ToGuid(uid);
                folder.jp = title;
                folder.AB = ToGuid(keyphotouid);

                switch (kind) {
                case AlbumKind.AllPhotos:
                    folder.js = EYH.Photos;
                    folder.jq = GCI.NewPhotoAlbumsAll;
                    folder.jr = CPE.Z;
                    break;
                case AlbumKind.SharedAlbum:
                    folder.js = EYH.Photos;
                    folder.jq = GCI.Videos;
                    folder.jr = CPE.Z;
                    break;
                case AlbumKind.Screenshots:
                    folder.js = EYH.Photos;
                    folder.jq = GCI.Screenshots;
                    folder.jr = CPE.Z;
                    break;
                case AlbumKind.UserAlbum:
                    folder.js = EYH.Photos;
                    folder.jq = GCI.Folder;
                    folder.jr = CPE.Z;
                    break;
                default:
                    folder.jr = CPE.I;
                    folder.js = EYH.None;
                    folder.jq = GCI.Folder;
                    break;
                }
            }
        }

        private class AssetRow {
            public int id;
            public object uid;
            public string title;
            public string filename;
            public string directory;
            public long filesize;
            public AssetKind kind;
            public double createdtime;
            public double modifiedtime;
            public SavedAssetType assetype;
            public int thumbnailIndex;
            public byte[] locationdata;
            public int width;
            public int height;
            public int complete;
            public double duration;

            public void I(YOE.XOE item) {
                item.I = id;
                item.ki = ToGuid(uid);
                ((HSE) item).I = title;
                ((ISE) item).I = filename;
                if (string.IsNullOrEmpty(((HSE) item).I)) {
                    ((HSE) item).I = Path.GetFileNameWithoutExtension(filename);
                }
                ((ISE) item).AB = RPK.AB(directory, filename);
                ((ISE) item).Z = Path.GetExtension(filename).TrimStart(new char[] {
					'.'
				});
                item.pg = YNK.CB(createdtime);
                ((HSE) item).Z = YNK.CB(modifiedtime);
                item.pf = filesize;
                item.km = thumbnailIndex;
                item.kk = new System.Drawing.Size(width, height);
                item.AB = duration;
                if (locationdata != null && (int) TVE.I(locationdata) == 16) {
                    item.Z = BitConverter.ToDouble(locationdata, 0);
                    item.kj = BitConverter.ToDouble(locationdata, 8);
                } else {
                    item.Z = double.PositiveInfinity;
                    item.kj = double.PositiveInfinity;
                }
                switch (kind) {
                case AssetKind.Photo:
                    item.pe = MediaType.Photo;
                    break;
                case AssetKind.Video:
                    item.pe = MediaType.Video;
                    break;
                }
                item.ph = PXH.Grid;
            }

            public void I(SOE.ROE item) {
                item.I = Guid.NewGuid();
                item.Z = ToGuid(uid);

                switch (assetype) {
                case SavedAssetType.Library:
                    item.jy = EYH.Photos;
                    break;
                case SavedAssetType.Video:
                    item.jy = EYH.Videos;
                    break;
                case SavedAssetType.Selfie:
                    item.jy = EYH.Selfies;
                    break;
                case SavedAssetType.Favorite:
                    item.jy = EYH.Favorites;
                    break;
                default:
                    item.jy = EYH.Photos;
                    break;
                }
            }
        }

        private enum AssetKind : int {
            Photo = 0,
            Video = 1,
        }

        private enum SavedAssetType {
            None = 0,
            Selfie = 2,
            Video = 3,
            Favorite = 4,
            Library = 0x100,
        }

        private enum AlbumKind {
            None = -1,
            Root = 0,
            UserAlbum = 2,
            SharedAlbum = 15,
            Videos = 0x3E8,
            AllPhotos = 0x60E - 1,
            Screenshots = 0x60E,
            Selfies = 0x5DC,
            Favorites = 0x5E1,
            CameraRoll = 0x60F
        }
    }
}
