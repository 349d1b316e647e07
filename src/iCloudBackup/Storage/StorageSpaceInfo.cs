/*
 * Holds one storage medium's figures (name, total, available, used, root path and mount state) for
 * an iCloud backup. The property setters store values exactly as given. Load sets the medium,
 * sizes and path together and works out the used amount itself.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    public class StorageSpaceInfo : IStorageSpaceInfo
    {
        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Negative sizes are clamped to zero before Used is worked out. For example, total 100 and
        /// available -5 give Total 100, Available 0 and Used 100.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            used = this.total - this.available;
            this.rootPath = rootPath;
        }

        #region IStorageSpaceInfo 成员
        public string Name { get { return name; } set { name = value; } }
        public long Total { get { return total; } set { total = value; } }
        public long Available { get { return available; } set { available = value; } }
        public long Used { get { return used; } set { used = value; } }
        public StoreMedium StoreMedium { get { return storeMedium; } }
        public string RootPath { get { return rootPath; } set { rootPath = value; } }

        public StorageMountState MountState { get { return mountState; } set { mountState = value; } }
        #endregion // IStorageSpaceInfo 成员
        /// <summary>
        /// Always false, whatever the mount state.
        /// </summary>
        public bool CanWrite { get { return false; } }

        string name;
        long total;
        long available;
        long used;
        StoreMedium storeMedium;
        StorageMountState mountState;
        private string rootPath = string.Empty;
    }
}
