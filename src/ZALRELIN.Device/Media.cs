using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device
{
    public enum MediaType
    {
        Text,
        Image,
        Photo = Image,
        CamPhoto,
        Audio,
        Video
    }

    public enum MediaCategoryType
    {
        PhotoCamera,
        Screenshot,
        CameraVideo,
        Video,
        Recording,
        Voicemail,
        Ringtone
    }

    [Flags]
    public enum MediaAttributes
    {
        None = 0,
        New = 0x1,
        NewAdded = New,
        Added = 0x2,
        ItemAdded = Added,
        Deleted = 0x4,
        ReadOnly = 0x8,
        CanntDelete = 0x10,
        SupportEditing = 0x20,
        SupportRenaming = 0x40,
        OnPhone = 0x80,
        IPhone = OnPhone,
        NotOnIPhone = 0x100,
        FromDevice = 0x200,
        NotSynchronizable = 0x400,
        CloudGenerated = 0x800,
        Share = 0x1000,
        EditItems = 0x2000,
        RemoveItems = 0x4000,
        RenameContainer = 0x8000,
        Audio = 0x10000,
        VoiceMemo = 0x20000
    }

    /// <summary>
    /// A local file as media: open, copy out, copy in, thumbnail.
    /// </summary>
    public class FileMediaHelper
    {
        private string path;

        public FileMediaHelper(string path)
        {
            this.path = path;
        }

        public FileMediaHelper(string path, string mimeType)
            : this(path)
        {
        }

        public FileMediaHelper(string name, string path, string mimeType)
            : this(path)
        {
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            switch (mode)
            {
                case FileStreamAccess.Write:
                    return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 4096, options);
                case FileStreamAccess.ReadWrite:
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read, 4096, options);
                default:
                    return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
            }
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return IFileProviderHelper.CopyToAsync(new FileProvider(path), storage, 0x80000, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return IFileProviderHelper.CopyToAsync(source, new FileProvider(path), 0x80000, completed, userState);
        }

        /// <summary>
        /// The picture scaled to fit resolution, as JPEG.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, delegate(AsyncTask task, object state)
            {
                MemoryStream heic = null;
                if (HEIF.IsHEICFile(path))
                {
                    heic = new MemoryStream();
                    using (Stream source = File.OpenRead(path))
                    {
                        HEIF.ConvertTo(source, heic, ImageFormat.Jpeg);
                    }
                    heic.Position = 0;
                }
                using (heic)
                using (Image image = heic != null ? Image.FromStream(heic) : Image.FromFile(path))
                {
                    double scale = Math.Min((double)resolution.Width / image.Width, (double)resolution.Height / image.Height);
                    using (Image thumb = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                    using (Stream output = storage.Create(FileOptions.None))
                    {
                        thumb.Save(output, ImageFormat.Jpeg);
                    }
                }
                return true;
            }, null, completed, userState);
        }
    }
}
