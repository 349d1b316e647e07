using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup.iCloudMac
{
    internal enum iCloudBackupDownloadState
    {
        None = 0,
        All = 1
    }

    [Flags]
    internal enum iCloudBackupContentTypes
    {
        Messages = 1,
        MessageAttachments = 2,
        CallHistory = 4,
        Contacts = 8,
        CameraRoll = 16,
        AppPhoto = 32,
        AppVideo = 64,
        Calendar = 128,
        All = 255
    }

    /// <summary>
    /// One backup of the account as ibx lists it, and its package &lt;download folder&gt;/&lt;Apple ID&gt;/&lt;UDID&gt;.
    /// </summary>
    internal class BackupFileInfo : IiCloudBackupFileInfo
    {
        public static BackupFileInfo Create(string appleId, string rootPath, string udid, string deviceType, string deviceName,
            string backupTime, string osVersion, long size)
        {
            BackupFileInfo info = new BackupFileInfo();
            info.AppleID = appleId;
            info.PackagePath = Path.Combine(rootPath, udid);
            info.UDID = udid;
            info.DeviceType = deviceType;
            info.DeviceName = deviceName;
            info.CreationTime = DateTime.Parse(backupTime);
            info.OSVersion = osVersion;
            info.Size = size;
            return info;
        }

        private BackupFileInfo()
        {
        }

        public BackupFileInfo(DownloadRecord record)
        {
            AppleID = record.AppleID;
            PackagePath = record.PackagePath;
            UDID = record.UDID;
            DeviceType = record.DeviceType;
            DeviceName = record.DeviceName;
            CreationTime = record.BackupedTime;
            OSVersion = record.OsVersion;
            Size = record.PackageSize;
            DownloadState = (iCloudBackupDownloadState)record.DownloadState;
            DownloadedTypeList = record.DownloadTypeList;
        }

        public string AppleID { get; private set; }
        public string PackagePath { get; private set; }
        public string UDID { get; private set; }
        public string DeviceType { get; private set; }
        public string DeviceName { get; private set; }
        public DateTime CreationTime { get; private set; }
        public string OSVersion { get; private set; }
        public long Size { get; private set; }
        public iCloudBackupDownloadState DownloadState { get; set; }
        public string DownloadedTypeList { get; set; }

        /// <summary>
        /// The latest backup of a device counts the size of all the device's snapshots.
        /// </summary>
        public void UpdateTotalSize(long size)
        {
            Size = size;
        }
    }

    internal static class iCloudDownloadUtils
    {
        /// <summary>
        /// The folder of the account's packages, made if missing.
        /// </summary>
        public static string GetNewBackupDir(string accountId)
        {
            return Directory.CreateDirectory(Path.Combine(iCloudBackupManager.DownloadFolderPath, accountId)).FullName;
        }

        /// <summary>
        /// The records of the packages of all accounts in the download folder.
        /// </summary>
        public static IEnumerable<DownloadRecord> GetAllBackupRecords()
        {
            List<DownloadRecord> records = new List<DownloadRecord>();
            if (Directory.Exists(iCloudBackupManager.DownloadFolderPath))
            {
                foreach (string account in Directory.GetDirectories(iCloudBackupManager.DownloadFolderPath))
                {
                    foreach (string package in Directory.GetDirectories(account))
                    {
                        DownloadRecord record = DownloadRecord.Load(package);
                        if (record != null && !string.IsNullOrEmpty(record.PackagePath))
                        {
                            records.Add(record);
                        }
                    }
                }
            }
            return records;
        }
    }
}
