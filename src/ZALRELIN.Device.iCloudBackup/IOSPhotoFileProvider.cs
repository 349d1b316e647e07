using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// One file of a photo (original, live-photo movie, adjusted), read through the device's file manager.
    /// </summary>
    internal class IOSPhotoFileProvider : IFileProvider
    {
        private FileManager fileManager;
        private IFileInfo file;

        public IOSPhotoFileProvider(IIOSPhoto photo, FileManager fileManager, IFileInfo file, bool temporary)
        {
            this.fileManager = fileManager;
            this.file = file;
        }

        public bool Exists
        {
            get { return fileManager.Exists(FullName); }
        }

        public string FullName
        {
            get { return file.FullName; }
        }

        public long Length
        {
            get { return file.Length; }
        }

        public Stream OpenRead(FileOptions options)
        {
            return fileManager.Open(FullName, FileStreamAccess.Read, options);
        }
    }
}
