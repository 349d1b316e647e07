/*
 * Reports storage space for an iCloud backup through three StorageSpaceInfo entries: phone, card
 * and external card. Load runs LoadWorker, which fills only the phone entry from the backup
 * directory. It then marks the data Synced and increments SyncVersion. The card entries keep the
 * values set by the constructor.
 */
using System;
using VirtualFS;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup {
    class StorageSpaceInfos : IStorageSpaceInfos {
        private iCloudDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;
        private SyncState syncState;
        private int syncVersion;

        public StorageSpaceInfos(iCloudDevice device) {
            this.device = device;
            // The second argument fills RootPath, so until a load each entry's root path is just
            // its label, such as "Phone".
            memory = new StorageSpaceInfo(StoreMedium.Phone, "Phone");
            card = new StorageSpaceInfo(StoreMedium.Card, "Card");
            externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
        }

        private void OnMountedChanged(){
            EventHandler handler = MountedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void Reset(){
        }

        #region IStorageSpaceInfos 成员
        public IStorageSpaceInfo Memory { get { return memory; } }
        public IStorageSpaceInfo Card { get { return card; } }
        public IStorageSpaceInfo ExternalCard { get { return externalCard; } }

        public event EventHandler MountedChanged;

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, new AsyncTaskWorkCallback(LoadWorker), null, completed, userState);
        }

        /// <summary>
        /// Always returns true. The phone entry gets the directory's name and full path, zero free
        /// space and a read-write mount state.
        /// </summary>
        private bool LoadWorker(AsyncTask task, object userState)
        {
            BackupFileInfo dirInfo = this.device.BackupDirectoryInfo;
            memory.Name = dirInfo.Name;
            memory.RootPath = dirInfo.FullName;
            memory.Available = 0;
            memory.MountState = StorageMountState.MountedToRW;
            // Used and Total both equal the directory length, so the backup is reported as full.
            // For example, a length of 5000 gives Total 5000, Used 5000 and Available 0.
            memory.Used = memory.Total = dirInfo.Length;
            syncState = SyncState.Synced;
            syncVersion++;
            return true;
        }
        #endregion

        #region IMobileReadSync Members
        public SyncState SyncState { get { return this.syncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }
        public int SyncVersion { get { return syncVersion; } }
        #endregion
    }
}
