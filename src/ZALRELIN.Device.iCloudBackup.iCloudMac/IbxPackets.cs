using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup.iCloudMac
{
    /// <summary>
    /// An answer of the ibx program: the operation, its message, and the download progress.
    /// </summary>
    internal class IbxOperationPacket
    {
        public string operation;
        public string message;
        public long downloaded;
        public long total;
    }

    internal static class IbxOperation
    {
        public const string IBX_OP_INTI = "OP_INIT";
        public const string IBX_OP_LOGIN = "OP_LOGIN";
        public const string IBX_OP_DOWNLOAD = "OP_DOWNLOAD";
    }

    internal static class IbxMessage
    {
        public const string MT_LOGIN_SUCCESS = "MT_LOGIN_SUCCESS";
        public const string MT_LOGIN_USER_OR_PASSWORD_NOT_CORRECT = "MT_LOGIN_USER_OR_PASSWORD_NOT_CORRECT";
        public const string MT_LOGIN_APPLE_ACCOUNT_LOCKED = "MT_LOGIN_APPLE_ACCOUNT_LOCKED";
        public const string MT_LOGIN_PROTECTED_WITH_TWO_STEP_VERIFICATION = "MT_LOGIN_PROTECTED_WITH_TWO_STEP_VERIFICATION";
        public const string MT_LOGIN_MOBILEME_TERMS_OF_SERVICE_UPDATE = "MT_LOGIN_MOBILEME_TERMS_OF_SERVICE_UPDATE";
        public const string MT_NETWORK_PROBLEM = "MT_NETWORK_PROBLEM";
        public const string MT_DOWNLOAD_BEGIN = "MT_DOWNLOAD_BEGIN";
        public const string MT_DOWNLOAD_SUCCESS = "MT_DOWNLOAD_SUCCESS";
        public const string MT_DOWNLOAD_UPDATE_PROGRESS = "MT_DOWNLOAD_UPDATE_PROGRESS";
        public const string MT_USER_CANCEL = "MT_USER_CANCEL";
    }

    /// <summary>
    /// The backup list of the ibx program: devices, each with its snapshots.
    /// </summary>
    internal class IbxBackupInfoPacket
    {
        public List<IbxBackupInfo> BackupInfos = new List<IbxBackupInfo>();
    }

    internal class IbxBackupInfo
    {
        public List<IbxDeviceInfo> DeviceInfos = new List<IbxDeviceInfo>();
    }

    internal class IbxDeviceInfo
    {
        public string udid;
        public string type;
        public List<IbxSnapshotInfo> SnapshotInfos = new List<IbxSnapshotInfo>();
    }

    internal class IbxSnapshotInfo
    {
        public int is_complete;
        public long size;
        public string device_name;
        public string last_backup_time;
        public string os_version;
    }
}
