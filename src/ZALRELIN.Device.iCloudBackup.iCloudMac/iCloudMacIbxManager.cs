using System;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup.iCloudMac
{
    /// <summary>
    /// Runs the ibx program for the account it was given: sign-in, backup list, download into the account's folder.
    /// </summary>
    internal static class iCloudMacIbxManager
    {
        private static string accountId;
        private static string password;
        private static string verifyCode;

        public static void InitAccountInfo(string accountId, string password, string verifyCode)
        {
            iCloudMacIbxManager.accountId = accountId;
            iCloudMacIbxManager.password = password;
            iCloudMacIbxManager.verifyCode = verifyCode;
        }

        public static IbxOperationPacket LoginiCloud(string accountId, string password, string verifyCode)
        {
            return IbxProgram.Login(accountId, password, verifyCode);
        }

        public static IbxOperationPacket GetiCloudBackupFiles(out IbxBackupInfoPacket backupInfos)
        {
            return IbxProgram.GetBackups(accountId, password, verifyCode, out backupInfos);
        }

        /// <summary>
        /// Downloads the latest backup of the device into its package (see BackupFileInfo.Create); returns when ibx ends.
        /// </summary>
        public static void DownloadiCloudBackupFile(string udid, Action<IbxOperationPacket> callback)
        {
            IbxProgram.Download(accountId, password, verifyCode, udid, Path.Combine(iCloudDownloadUtils.GetNewBackupDir(accountId), udid), callback);
        }

        public static void KillIbx()
        {
            IbxProgram.Kill();
        }
    }
}
