using System;
using System.Collections.Generic;
using System.IO;

namespace A
{
    /* [] Klasa $iCloudDevice - urządzenie wirtualne oparte na katalogu kopii zapasowej
     */
    internal class iCloudDevice : QUB, LDI, DBI, EHK, CHK, VGK, BHK, TXH, VXH
    {
        /// <summary>
        /// Extensions reported by SupportedExtensions; the scan accepts only the first eight of
        /// these twelve, the ones repeated in scannedExtensions.
        /// </summary>
        private static string[] knownExtensions = new string[]
        {
            DTE.I(22222), DTE.I(22229), DTE.I(22238), DTE.I(22245),
            DTE.I(22252), DTE.I(22259), DTE.I(22268), DTE.I(22275),
            DTE.I(22284), DTE.I(22291), DTE.I(22298), DTE.I(22305)
        };

        private KME parameters;
        private VirtualFolderList virtualFolders;
        private MediaItemList items;
        private int version;
        private int fileVersion;
        private string name;
        /// <summary>
        /// Compared against each file's extension after its dots are trimmed and it is lowercased,
        /// so "clip.MP4" is tested as "mp4".
        /// </summary>
        private List<string> scannedExtensions = new List<string>()
        {
            DTE.I(22222), DTE.I(22229), DTE.I(22238), DTE.I(22245),
            DTE.I(22252), DTE.I(22259), DTE.I(22268), DTE.I(22275)
        };
        /// <summary>
        /// Monitor object used by Lock/Unlock and exposed as SyncLocker, so lock(SyncLocker) and
        /// Lock() exclude each other.
        /// </summary>
        private object syncLock = new object();

        /* [] ..$iCloudDevice
        */
        internal iCloudDevice(KME parameters)
        {
            this.parameters = parameters;
            virtualFolders = new VirtualFolderList(this);
            items = new MediaItemList(this);
        }

        /* [] ..Dispose
         */
        ~iCloudDevice()
        {
            // Finalizer path passes false so only unmanaged cleanup would run; Dispose()
            // suppresses this once called.
            Dispose(false);
        }

        /* [>] ..IDisposable.Dispose
         */
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /* [] ..Dispose
         */
        protected void Dispose(bool disposing)
        {
        }

        /* [] ..OnSync
         */
        public AGK OnSync(ZALRELIN.Device.SyncCompletedHandler OnSyncCompleted, object Tag)
        {
            return null;
        }

        /* [] ..OnSyncFromCamera
         */
        public AGK OnSyncFromCamera(ZALRELIN.Device.SyncCompletedHandler OnSyncCompleted, object Tag)
        {
            return null;
        }

        /// <summary>
        /// On success, pending changes on folders and items are accepted before the default folders
        /// are created, and the status becomes Successfull; any other result sets Error.
        /// </summary>
        private void OnSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
        {
            if (e.Result == IHK.Successfull)
            {
                virtualFolders.AcceptChanges();
                items.AcceptChanges();

                virtualFolders.CreateDefaultFolders();
                base.I = ZGK.Successfull;
            }
            else
            {
                base.I = ZGK.Error;
            }
        }

        #region Wewnętrzny interfejs obsługi iCloudDevice

        /* [] ..ImageCacheRefresh
         */
        public void ImageCacheRefresh(int imgCount)
        {
            // Raises the image counter to at least imgCount and never lowers it: with version 5,
            // refreshing with 3 keeps 5 and GetNextImage then returns 6.
            if (imgCount > version) version = imgCount;
        }

        /* [] ..GetNextImage
         */
        public int GetNextImage()
        {
            return ++version;
        }

        /* [] ..FileVersionRefresh
         */
        public void FileVersionRefresh(int filesVersion)
        {
            // Same raise-only rule as ImageCacheRefresh, applied to the file version counter used
            // by GetNextFileVersion.
            if (filesVersion > fileVersion) fileVersion = filesVersion;
        }

        /* [] ..GetNextFileVersion
         */
        public int GetNextFileVersion()
        {
            return ++fileVersion;
        }

        #endregion

        /* [] $Name - nazwa przypisana urządzeniu.
         */
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /* [] ..FindFile - wyszukiwanie pliku po identyfikatorze
         */
        internal YOE FindFile(int id)
        {
            // Linear search over every file of every virtual folder; the first match wins and null
            // means no file has that value.
            foreach (QDI folder in virtualFolders)
            {
                foreach (YOE file in folder.HBB)
                {
                    if (file.NHB == id)
                        return file;
                }
            }
            return null;
        }

        /* [] ..FindFile - wyszukiwanie pliku po Guid
         */
        internal YOE FindFile(Guid id)
        {
            foreach (QDI folder in virtualFolders)
            {
                foreach (YOE file in folder.HBB)
                {
                    if (file.Uid == id)
                        return file;
                }
            }
            return null;
        }

        public void Lock()
        {
            // Monitor is re-entrant per thread, so each Lock must be paired with an Unlock on the
            // same thread; Exit without a held lock throws SynchronizationLockException.
            System.Threading.Monitor.Enter(syncLock);
        }

        public void Unlock()
        {
            System.Threading.Monitor.Exit(syncLock);
        }

        internal KME Parameters
        {
            get { return parameters; }
        }

        public object SyncLocker
        {
            get { return syncLock; }
        }

        public VirtualFolderList VirtualFolders
        {
            get { return virtualFolders; }
        }

        RDI LDI.MW
        {
            get { return virtualFolders; }
        }

        HCI TXH.TN
        {
            get { return items; }
        }

        public MediaItemList Items
        {
            get { return items; }
        }

        /* [] $FileCount - ilość plików we wszystkich katalogach wirtualnych.
         */
        public int FileCount
        {
            get
            {
                int n = 0;
                // Sums the files of all folders each time it is read; nothing is cached.
                foreach (VirtualFolder folder in virtualFolders)
                    n += folder.Files.Count;
                return n;
            }
        }

        /* [] $RootFileCount - ilość plików w katalogu głównym.
         */
        public int RootFileCount
        {
            get
            {
                int n = 0;
                VirtualFolder root = virtualFolders.Root;
                // Without a root folder the count stays 0 instead of failing.
                if (root != null)
                    n = root.Files.Count;
                return n;
            }
        }

        public DHK MediaTypes
        {
            get { return DHK.All; }
        }

        public string[] SupportedExtensions
        {
            get { return knownExtensions; }
        }

        public AXH Options
        {
            get { return null; }
        }

        public WXH ActionsEnabled
        {
            get { return WXH.Supported; }
        }

        protected override bool XQ(ITK task, object state)
        {
            try
            {
                // The list is cleared first, so each scan rebuilds the folders from scratch, and
                // the counter restarting at 0 numbers entries anew on every scan.
                virtualFolders.ListClear();
                base.I = ZGK.Started;
                int counter = 0;
                ScanDirectory(ref counter, parameters.VC.UHB);
                base.I = ZGK.Successfull;
                // NHB is called on both the success and the failure path, so whatever follows a
                // scan on the folder list runs either way.
                virtualFolders.NHB();
                return true;
            }
            catch (Exception ex)
            {
                // A failure anywhere in the scan is logged, then a second message using the device
                // display name is logged and the method reports false with status Error.
                VPK.I(DTE.I(22140), ex);
            }
            VPK.I(parameters.SC.DisplayName + DTE.I(22175), UPK.Information);
            base.I = ZGK.Error;
            virtualFolders.NHB();
            return false;
        }

        /* [] ..ScanDirectory - wczytanie plików z katalogu i podkatalogów
         */
        private void ScanDirectory(ref int counter, string path)
        {
            if (Directory.Exists(path))
            {
                // Subdirectories are scanned before this directory's own files, so ids go
                // depth-first: a root holding file a with a subfolder holding file b gives b id 1
                // and a id 2.
                foreach (string directory in Directory.GetDirectories(path))
                    ScanDirectory(ref counter, directory);

                string[] files = Directory.GetFiles(path);
                // A folder is added for any directory with files, even when none of them matches
                // an extension, so such a folder stays empty.
                if (files.Length > 0)
                {
                    VirtualFolder folder = (VirtualFolder)virtualFolders.AddFolder(path, EYH.Files);
                    foreach (string file in files)
                    {
                        if (scannedExtensions.Contains(Path.GetExtension(file).Trim('.').ToLower()))
                        {
                            FileInfo info = new FileInfo(file);
                            // Every accepted file is recorded as Video regardless of its
                            // extension; the name drops the extension while the stored path is the
                            // full file path.
                            FileEntry entry = new FileEntry(++counter, Path.GetFileNameWithoutExtension(info.Name), file, info.CreationTime, ZALRELIN.Device.MediaType.Video, info.Length);
                            YOE item = new YOE(entry, folder);
                            folder.Files.Add(item);
                        }
                    }
                    // Changes are accepted only after all of this directory's files are added,
                    // then AU is called on the folder.
                    folder.Files.AcceptChanges();
                    folder.AU();
                }
            }
        }

        public AGK OnSync(ZALRELIN.Device.SyncCompletedHandler OnSyncCompleted, ZALRELIN.Device.SyncItemCompletedHandler OnSyncItemCompleted, object Tag)
        {
            return null;
        }

        /// <summary>
        /// Fixed snapshot of one file taken during the scan; its values do not follow later changes
        /// on disk.
        /// </summary>
        private class FileEntry : iCloudDevice.IFileEntry
        {
            private int id;
            private string name;
            private string path;
            private DateTime created;
            private ZALRELIN.Device.MediaType mediaType;
            private long size;

            /// <summary>
            /// Size comes from FileInfo.Length in bytes and created is the local creation time read
            /// at scan time.
            /// </summary>
            public FileEntry(int id, string name, string path, DateTime created, ZALRELIN.Device.MediaType mediaType, long size)
            {
                this.id = id;
                this.name = name;
                this.path = path;
                this.created = created;
                this.mediaType = mediaType;
                this.size = size;
            }

            public int Id
            {
                get { return id; }
            }

            public string Name
            {
                get { return name; }
            }

            public string Path
            {
                get { return path; }
            }

            public DateTime Created
            {
                get { return created; }
            }

            public ZALRELIN.Device.MediaType MediaType
            {
                get { return mediaType; }
            }

            public long Size
            {
                get { return size; }
            }
        }

        /// <summary>
        /// Read-only view of a scanned file through which FileEntry is exposed; it has no setters.
        /// </summary>
        public interface IFileEntry
        {
            int Id { get; }
            string Name { get; }
            string Path { get; }
            long Size { get; }
            DateTime Created { get; }
            ZALRELIN.Device.MediaType MediaType { get; }
        }
    }
}
