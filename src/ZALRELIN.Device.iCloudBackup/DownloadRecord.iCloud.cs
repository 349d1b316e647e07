using System;
using IOSData;
using ZALRELIN.Device.iCloudBackup.iCloudMac;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The records of the packages that the iCloud downloads make (Windows: iCloudData; Mac: BackupFileInfo).
    /// </summary>
    public partial class DownloadRecord
    {
        internal DownloadRecord(iCloudData data)
        {
            AppleID = data.AppleID;
            UDID = data.UDID;
            DeviceName = data.DeviceName;
            DeviceType = data.DeviceType;
            OsVersion = data.OSVersion;
            PackagePath = data.PackagePath;
            PackageSize = (long)data.BackupSize;
            DownloadState = (int)data.DownloadState;
            DownloadTypeList = data.DownloadTypeList;
            Composited = data.Composited;
            BackupTime = data.BackupTime.ToString("s");
        }

        internal DownloadRecord(BackupFileInfo info)
        {
            AppleID = info.AppleID;
            UDID = info.UDID;
            DeviceName = info.DeviceName;
            DeviceType = info.DeviceType;
            OsVersion = info.OSVersion;
            PackagePath = info.PackagePath;
            PackageSize = info.Size;
            DownloadState = (int)info.DownloadState;
            DownloadTypeList = info.DownloadedTypeList;
            BackupTime = info.CreationTime.ToString("s");
        }
    }
}
