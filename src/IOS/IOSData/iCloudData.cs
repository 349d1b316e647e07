/*
 * Holds one iCloud backup of one device for an Apple ID: its identity, size, folder paths,
 * download status and update flags. It is built either from a saved DownloadRecord or from live
 * device and backup info, and in the second case Initialize derives the package path and names.
 * Setting TempFolder for the first time also builds the backup database over that folder. Equality
 * and hashing use UDID, AppleID and BackupTime, which RemoveData relies on when it takes the item
 * out of the shared list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeviceChannel;
using ZALRELIN.Device.iCloudBackup;

namespace IOSData
{
    /// <summary>
    /// Record the backup info from iCloud account.
    /// It's one iOS device
    /// </summary>
    public class iCloudData : IiCloudBackup, IDeviceBackupItem
    {
        #region Private Member
        private DateTime backupTime;
        private iCloudBackupDatabase database;
        private string tempFolder;
        private iCloudBackupInfo backupInfo;
        private iCloudDeviceInfo deviceInfo;
        private DownloadStatus downloadState;
        private string localFolder;
        private string packagePath;
        private string dataLabel;
        private string deviceName;
        private string deviceType;
        private string iosVersion;
        private string udid;
        private ulong dataSize;
        private string appleID;
        private string downloadTypeList;
        private bool needUpdate;

        //composite data
        private bool composited;

        /// <summary>
        /// List shared with the caller; RemoveData removes this item from it.
        /// </summary>
        private List<iCloudData> deviceSortList;
        #endregion

        #region Public Method

        /// <summary>
        /// Initialize this object with a saved download record.
        /// </summary>
        public iCloudData(List<iCloudData> list, DownloadRecord record)
        {
            // Both constructors start the item as needing an update.
            this.needUpdate = true;
            this.deviceName = record.DeviceName;
            this.iosVersion = record.OsVersion;
            this.deviceType = record.DeviceType;
            this.udid = record.UDID;

            DateTime time = DateTime.Now;
            DateTime.TryParse(record.BackupTime, out time);
            this.backupTime = time;

            this.PackagePath = record.PackagePath;
            // Recovers the base folder by going up two levels, matching the base/UDID/package
            // layout that Initialize builds.
            this.localFolder = GetParentFolder(this.packagePath);
            this.dataSize = (ulong)record.PackageSize;
            this.appleID = record.AppleID;
            // The label is rebuilt in the form Name (Type) instead of being read from the record.
            this.dataLabel = this.deviceName + " (" + this.deviceType + ")";
            this.downloadTypeList = record.DownloadTypeList;
            // The status is derived by the helper from the saved type list and state rather than
            // copied directly.
            this.downloadState = iCloudDataHelper.GetDownloadState(record.DownloadTypeList, record.DownloadState);
            this.composited = record.Composited;
            this.deviceSortList = list;
        }

        public iCloudData(List<iCloudData> list, string email, string packageBase, iCloudDeviceInfo device, iCloudBackupInfo backup)
        {
            this.needUpdate = true;
            this.deviceSortList = list;
            this.localFolder = packageBase;
            this.deviceInfo = device;
            this.backupInfo = backup;
            this.appleID = email;
            Initialize();
        }

        /// <summary>
        /// Mark the data to be updated and remove the temp folder.
        /// </summary>
        public void ClearTempData()
        {
            // Marks the item for update and deletes the temp folder; the database already built
            // over that folder is kept.
            this.needUpdate = true;
            iCloudDataHelper.DeleteFolder(this.tempFolder);
        }

        public override bool Equals(object obj)
        {
            iCloudData other = obj as iCloudData;
            if (other != null)
            {
                // Two backups are equal when UDID, AppleID and BackupTime all match, and any other
                // iCloudData is unequal. An object that is not an iCloudData falls back to
                // reference equality.
                if (other.UDID == UDID)
                {
                    if (other.AppleID == AppleID)
                    {
                        if (other.BackupTime == BackupTime)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same three fields as Equals, with a null string counting as 0, so equal
            // items get the same hash.
            return (UDID == null ? 0 : UDID.GetHashCode()) ^ (AppleID == null ? 0 : AppleID.GetHashCode()) ^ BackupTime.GetHashCode();
        }

        /// <summary>
        /// Remove this data from the list and delete the downloaded package.
        /// </summary>
        public void RemoveData()
        {
            // After the package folder is deleted, the item is reset so that a later download
            // starts from None and uncomposited.
            this.deviceSortList.Remove(this);
            iCloudDataHelper.DeleteFolder(this.PackagePath);
            this.needUpdate = true;
            this.DownloadState = DownloadStatus.None;
            this.composited = false;
        }

        #endregion

        #region Private Method
        private void Initialize()
        {
            DateTime time = DateTime.Now;
            DateTime.TryParse(this.backupInfo.BackupTime, out time);
            this.backupTime = time;

            // The package folder is base/UDID/name, where name joins the device index, the file
            // index and the backup time to the second; device 1 and file 3 give 1_3_ followed by
            // the 14-digit time.
            string packageName = string.Format("{0}_{1}_{2}", this.backupInfo.DeviceIndex, this.backupInfo.FileIndex, time.ToString("yyyyMMddHHmmss"));
            this.packagePath = Path.Combine(this.localFolder, this.deviceInfo.UDID);
            this.packagePath = Path.Combine(this.packagePath, packageName);

            this.dataLabel = this.backupInfo.DisplayName;
            // The device name is the display name before its last space-and-parenthesis, so Phone
            // (Type) gives Phone. When that pair is missing or sits at position 0, the whole name
            // is used.
            int index = this.backupInfo.DisplayName.LastIndexOf(" (");
            if (index <= 0)
            {
                this.deviceName = this.backupInfo.DisplayName;
            }
            else
            {
                this.deviceName = this.backupInfo.DisplayName.Substring(0, index);
            }

            this.deviceType = this.deviceInfo.DeviceType;
            this.dataSize = this.backupInfo.BackupSize;
            this.iosVersion = this.backupInfo.OSVersion;
            this.udid = this.deviceInfo.UDID;
        }

        private string GetParentFolder(string path)
        {
            string folder = Path.GetDirectoryName(path);
            folder = Path.GetDirectoryName(folder);
            return folder;
        }
        #endregion

        #region Properties
        public string DataLabel
        {
            get { return this.dataLabel; }
            internal set { this.dataLabel = value; }
        }

        public string TempFolder
        {
            get { return this.tempFolder; }
            set
            {
                this.tempFolder = value;
                // The database is built only on the first set, over this folder and with the OS
                // version known at that moment. Later sets change the path but keep the first
                // database.
                if (this.database == null)
                {
                    BackupFileSystem fileSystem = new BackupFileSystem(this.tempFolder);
                    this.database = new iCloudBackupDatabase(fileSystem, this.iosVersion);
                }
            }
        }

        public DateTime BackupTime
        {
            get { return this.backupTime; }
            internal set { this.backupTime = value; }
        }

        public IDeviceDatabase Database
        {
            get { return this.database; }
        }

        public bool NeedUpdate
        {
            get { return this.needUpdate; }
            set { this.needUpdate = value; }
        }

        internal iCloudBackupInfo BackupInfo
        {
            get { return this.backupInfo; }
        }

        internal iCloudDeviceInfo DeviceInfo
        {
            get { return this.deviceInfo; }
        }

        public DownloadStatus DownloadState
        {
            get { return this.downloadState; }
            internal set { this.downloadState = value; }
        }

        public string DeviceName
        {
            get { return this.deviceName; }
            internal set { this.deviceName = value; }
        }

        public string DeviceType
        {
            get { return this.deviceType; }
            internal set { this.deviceType = value; }
        }

        public ulong BackupSize
        {
            get { return this.dataSize; }
            internal set { this.dataSize = value; }
        }

        public string OSVersion
        {
            get { return this.iosVersion; }
            internal set { this.iosVersion = value; }
        }

        internal string UDID
        {
            get { return this.udid; }
            set { this.udid = value; }
        }

        internal string PackagePath
        {
            get { return this.packagePath; }
            set { this.packagePath = value; }
        }

        internal string LocalFolder
        {
            get { return this.localFolder; }
        }

        internal string AppleID
        {
            get { return this.appleID; }
            set { this.appleID = value; }
        }

        internal string DownloadTypeList
        {
            get { return this.downloadTypeList; }
            set { this.downloadTypeList = value; }
        }

        internal bool Composited
        {
            get { return this.composited; }
            set { this.composited = value; }
        }
        #endregion
    }
}
