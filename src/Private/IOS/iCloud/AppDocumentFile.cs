/*
 * One document file from an iCloud backup, stored in a BaseAppDocumentFileRecord. The constructor
 * derives the name, title, extension, media type and MIME type from the device path. Opening,
 * getting, putting and thumbnailing all go through a FileMediaHelper built over the local backup
 * copy. SetThumbnail and Save throw NotSupportedException.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocumentFile : DataItem<BaseAppDocumentFileRecord>, IAppDocumentFile
    {
        AppDocumentItem owner;

        string localPath;

        FileMediaHelper localMedia;

        public AppDocumentFile(AppDocumentItem owner, string path, string localPath = "")
        {
            this.owner = owner;
            this.localPath = localPath;
            Path = path;
            Title = FileName = System.IO.UnixPath.GetFileName(path);
            // The extension is taken without its dot, and that single value picks both MediaType
            // and MimeType.
            string extension = Extension = System.IO.UnixPath.GetExtensionWithoutDot(path);
            MediaType = MediaTypeHelper.MediaTypeByExtension(extension);
            MimeType = Common.MimeTypes.MimeTypeByExtension(extension);
            StoreMedium = StoreMedium.Local;
        }

        #region IFileMedia
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return LocalMedia.Open(mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return LocalMedia.Get(storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return LocalMedia.Put(source, completed, userState);
        }
        #endregion


        #region IThumbnailMedia
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return LocalMedia.GetThumbnail(storage, resolution, completed, userState);
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        IAppDocumentItem IAppDocumentFile.Owner
        {
            get { return owner; }
        }

        #region IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        public AppDocumentItem Owner
        {
            get { return owner; }
        }

        public string LocalPath
        {
            get { return localPath; }
        }

        public FileMediaHelper LocalMedia
        {
            get
            {
                // Created on first use from FileName, LocalPath and MimeType as they stand at that
                // moment. Later changes to those properties do not reach a helper that already
                // exists.
                if (localMedia == null)
                {
                    localMedia = new FileMediaHelper(FileName, LocalPath, MimeType);
                }

                return localMedia;
            }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        /// <summary>
        /// This and the properties below read and write the underlying record directly.
        /// </summary>
        public long Size
        {
            get { return Record.FileSize; }
            set { Record.FileSize = value; }
        }

        public string FileName
        {
            get { return Record.FileName; }
            set { Record.FileName = value; }
        }

        public string Path
        {
            get { return Record.Path; }
            set { Record.Path = value; }
        }

        public string Extension
        {
            get { return Record.Extension; }
            set { Record.Extension = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.StoreMedium; }
            set { Record.StoreMedium = value; }
        }

        public string MimeType
        {
            get { return Record.MimeType; }
            set { Record.MimeType = value; }
        }

        public MediaType MediaType
        {
            get { return Record.MediaType; }
            set { Record.MediaType = value; }
        }

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.AddedTime; }
            set { Record.AddedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.ModifiedTime; }
            set { Record.ModifiedTime = value; }
        }

    }
}
