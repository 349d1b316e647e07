/*
 * Exposes file operations that act directly on the local file system, treating each device path as
 * a local path. GetFile streams a file through a FileProvider into the given consumer. Open maps
 * the requested access onto a FileStream. Exists checks for a file or a directory.
 */
using System;
using System.IO;
using System.Security.Authentication;
using System.Drawing;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class FileManager : IFileManager, IMobileResManager
    {
        private iCloudDevice device;

        public FileManager(iCloudDevice device)
        {
            this.device = device;
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // The copy runs through IFileProviderHelper.CopyToAsync, which receives completed and
            // userState unchanged.
            return IFileProviderHelper.CopyToAsync(new FileProvider(deviceFile), storage, 0x80000, completed, userState);
        }

        /// <summary>
        /// Write creates or truncates the file through File.Create, ReadWrite opens or creates it
        /// without truncating, and any other mode falls back to read-only. The caller owns the
        /// returned stream and must dispose it.
        /// </summary>
        public System.IO.Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            switch (mode)
            {
                case FileStreamAccess.Read:
                    return File.OpenRead(deviceFile);
                case FileStreamAccess.Write:
                    return File.Create(deviceFile);
                case FileStreamAccess.ReadWrite:
                    return File.Open(deviceFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                default:
                    return File.OpenRead(deviceFile);
            }
        }

        public bool Delete(string path)
        {
            throw new NotImplementedException();
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public long FileSize(string path)
        {
            throw new NotImplementedException();
        }

        public bool CreateDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True for either an existing file or an existing directory; File.Exists returns false for
        /// a directory, hence the second check.
        /// </summary>
        public bool Exists(string path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            if (Directory.Exists(path))
            {
                return true;
            }
            return false;
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotImplementedException();
        }

        public string GetFileHash(string path, HashAlgorithmType algorithmType)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public bool IsDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IDevicePath Path
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }
}
