using System;
using System.Collections.Generic;
using ZALRELIN.Device.iCloudBackup;

namespace IOSData
{
    /// <summary>
    /// A backup of the account that can be downloaded (iCloudData).
    /// </summary>
    internal interface IiCloudBackup : IiCloudBackupFileInfo
    {
    }

    public interface IDeviceBackupItem
    {
    }

    public interface IDeviceDatabase
    {
    }

    /// <summary>
    /// A device of the account, as the iCloud engine lists it, with its backups.
    /// </summary>
    public class iCloudDeviceInfo
    {
        private List<iCloudBackupInfo> backups = new List<iCloudBackupInfo>();

        public string UDID { get; set; }

        public string DeviceType { get; set; }

        public List<iCloudBackupInfo> Backups
        {
            get { return backups; }
        }
    }

    /// <summary>
    /// One backup of a device, as the iCloud engine lists it: the engine downloads it by its two indexes.
    /// </summary>
    public class iCloudBackupInfo
    {
        public int DeviceIndex { get; set; }

        public int FileIndex { get; set; }

        public string BackupTime { get; set; }

        /// <summary>
        /// "device name (device type)".
        /// </summary>
        public string DisplayName { get; set; }

        public ulong BackupSize { get; set; }

        public string OSVersion { get; set; }
    }

    /// <summary>
    /// The data folders made from a downloaded backup.
    /// </summary>
    public class BackupFileSystem
    {
        private string rootFolder;

        public BackupFileSystem(string rootFolder)
        {
            this.rootFolder = rootFolder;
        }
    }

    /// <summary>
    /// The databases of the data folders made from a downloaded backup.
    /// </summary>
    public class iCloudBackupDatabase : IDeviceDatabase
    {
        private BackupFileSystem fileSystem;
        private string osVersion;

        public iCloudBackupDatabase(BackupFileSystem fileSystem, string osVersion)
        {
            this.fileSystem = fileSystem;
            this.osVersion = osVersion;
        }
    }
}
