using System;
using System.Drawing;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Base.Photos
{
    /// <summary>
    /// A normal album (with its own photos) or a favourite/virtual album (a list of photos of the normal ones).
    /// </summary>
    public enum AlbumType
    {
        NormalAlbum,
        Real = NormalAlbum,
        FavoriteList,
        Virtual = FavoriteList
    }

    public enum FavoriteSubClass
    {
        None,
        Playlist,
        EasyPlayAll,
        EasyPlayRandomAll,
        EasyPlayShuffleAll,
        Generic,
        Event,
        Face
    }

    public enum IOSPhotoFileType
    {
        Original,
        LivePhoto,
        Adjustments,
        Preview
    }

    [Flags]
    public enum IOSPhotoStates
    {
        None = 0,
        IsHeicFile = 1,
        IsRawFile = 2,
        IsMovieFile = 4,
        BurstCover = 8
    }

    public enum PhotoOrientation
    {
        Unknown
    }

    public class IOSPhotoFolderRecord : DataRecord
    {
        public int id;
        public string uid;
        public string title;
        public MediaFolderCategory category;
        public AlbumType albumType;
        public string keyPhotoId;

        public IOSPhotoFolderRecord()
        {
        }

        public IOSPhotoFolderRecord(int id, string uid, string title, MediaFolderCategory category, AlbumType albumType)
        {
            this.id = id;
            this.uid = uid;
            this.title = title;
            this.category = category;
            this.albumType = albumType;
        }
    }

    public class IOSFavoriteFolderRecord : IOSPhotoFolderRecord
    {
        public FavoriteSubClass subClass;
        public string defaultfolderid;
    }

    public class IOSFavoriteItemRecord : DataRecord
    {
        public string id;
        public string folderid;
        public string mediaId;
        public int order;
        public MediaFolderCategory category;
    }

    /// <summary>
    /// A photo or video of Photos.sqlite. path is the path on the device until the manager maps it to the backup file.
    /// </summary>
    public class IOSPhotoRecord : DataRecord
    {
        public int id;
        public string uid;
        public string title;
        public string filename;
        public string originalfilename;
        public string extension;
        public string path;
        public long filesize;
        public double addeddbTime;
        public double datemodified;
        public double latitude;
        public double longitude;
        public int thumbnailindex;
        public PhotoOrientation orientation;
        public StoreMedium storeMedium;
        public MediaType mediaType;
        public string mimetype;
        public Size resolution;
        public double duration;
        public IOSPhotoStates state;
        public string burstuid;
        public string cloudGuid;
        /// <summary>
        /// The backup file of the movie of a live photo.
        /// </summary>
        public string LivePhotoPath;

        public void Create(int id, string uid, string path, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            this.id = id;
            this.uid = uid;
            Path = path;
            FileName = System.IO.Path.GetFileName(path);
            Extension = System.IO.Path.GetExtension(path).TrimStart('.');
            this.mediaType = mediaType;
            AddedTime = createTime;
            ModifiedTime = modifiedTime;
        }

        public string LivePhotoName
        {
            get { return (state & IOSPhotoStates.IsMovieFile) == IOSPhotoStates.IsMovieFile ? System.IO.Path.ChangeExtension(filename, ".MOV") : null; }
        }

        // The names the Photos.sqlite reader fills.
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Extension
        {
            get { return extension; }
            set
            {
                extension = value;
                mimetype = MimeTypes.MimeTypeByExtension(value);
                switch (value.ToLowerInvariant())
                {
                    case "heic":
                    case "heif":
                        state |= IOSPhotoStates.IsHeicFile;
                        break;
                    case "dng":
                        state |= IOSPhotoStates.IsRawFile;
                        break;
                }
            }
        }

        public DateTime AddedTime
        {
            get { return DateTimeUtils.DateTimeFrom2001(addeddbTime); }
            set { addeddbTime = DateTimeUtils.ToEpoch2001(value); }
        }

        public DateTime ModifiedTime
        {
            get { return DateTimeUtils.DateTimeFrom2001(datemodified); }
            set { datemodified = DateTimeUtils.ToEpoch2001(value); }
        }

        public long Size
        {
            get { return filesize; }
            set { filesize = value; }
        }

        public MediaType MediaType
        {
            get { return mediaType; }
            set { mediaType = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return storeMedium; }
            set { storeMedium = value; }
        }
    }
}
