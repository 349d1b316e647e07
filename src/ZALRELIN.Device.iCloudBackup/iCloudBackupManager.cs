using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The signed-in iCloud account and where its backups are downloaded.
    /// </summary>
    internal static class iCloudBackupManager
    {
        private static ICloudParseAndDownload icloudDownload;
        private static string downloadFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Apple Computer", "MobileSync", "Backup");

        public static string LoginAccountId { get; set; }

        public static bool HasTwoStepVerification { get; set; }

        public static string DownloadFolderPath
        {
            get { return downloadFolderPath; }
            set { downloadFolderPath = value; }
        }

        public static ICloudParseAndDownload ICloudDownload
        {
            get { return icloudDownload ?? (icloudDownload = new ICloudParseAndDownload()); }
        }
    }

    internal enum iCloudErrorCode
    {
        Success = 0,
        UserOrPasswordError = 1501,
        AppleAccountLocked = 1502,
        ProtectedWithTwoStepVerification = 1503,
        VerificationCodeCheckNeedContinuingToWait = 1504,
        MobilemeTermsOfServiceUpdate = 1505,
        UrlNetworkProblem = 1506,
        NoBackupFiles = 1524
    }

    /// <summary>
    /// The error codes of the ibx answers, as task error codes.
    /// </summary>
    internal static class RawError
    {
        public const int Success = 0;
        public const int AccountOrPassError = (int)iCloudErrorCode.UserOrPasswordError;
        public const int AppleAccountLocked = (int)iCloudErrorCode.AppleAccountLocked;
        public const int ProtectedWithTwoStepVerification = (int)iCloudErrorCode.ProtectedWithTwoStepVerification;
        public const int MobileMeTermsOfServiceUpdate = (int)iCloudErrorCode.MobilemeTermsOfServiceUpdate;
        public const int NetWorkHangOn = (int)iCloudErrorCode.UrlNetworkProblem;
    }

    /// <summary>
    /// The sign-in of the iCloud engine; it answers through the login delegate.
    /// </summary>
    internal interface ILogInICloud
    {
        void SetLoginDelegate(ILoginDelegate loginDelegate);
        int LoginICloud(string accountId, string password, string verificationCode);
    }

    internal interface ILoginDelegate
    {
        int LoginSuccessful();
        int VerifyFailure(uint errorCode);
        int NetworkError(uint httpRespondCode, uint connectErrorCode, string detailString);
    }

    internal interface IiCloudLoginTask
    {
        IiCloudGetBackupInfoTask GetBackupList(SyncCompletedHandler completed, object userState);
    }

    internal interface IiCloudGetBackupInfoTask : IAsyncTask
    {
        ICollection<IiCloudBackupFileInfo> BackupInfos { get; }
        ICollection<IiCloudBackupFileInfo> LatestBackupInfos { get; }
    }

    /// <summary>
    /// One backup of the account (IOSData.iCloudData on Windows, iCloudMac.BackupFileInfo on the Mac).
    /// </summary>
    internal interface IiCloudBackupFileInfo
    {
    }
}
