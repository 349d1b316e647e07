// Stand-in for the native iCloud engine of the Windows build (ICloudParseAndDownload with its ILogInICloud):
// it signs in to, lists and reads the account that iCloudAccountFolder serves from the folder named by
// ICLOUD_ACCOUNT_FOLDER. Devices are numbered by UDID, their backups by time (the indexes the engine downloads by).
using System;
using System.Collections.Generic;
using IOSData;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class ICloudParseAndDownload
    {
        private LogIn login = new LogIn();

        public ILogInICloud GetILogInICloud()
        {
            return login;
        }

        /// <summary>
        /// The devices of the signed-in account with their backups; none before a sign-in.
        /// </summary>
        public List<iCloudDeviceInfo> GetDevices()
        {
            List<iCloudDeviceInfo> devices = new List<iCloudDeviceInfo>();
            foreach (DownloadRecord backup in login.SignedIn ? iCloudAccountFolder.Backups() : new List<DownloadRecord>())
            {
                if (devices.Count == 0 || devices[devices.Count - 1].UDID != backup.UDID)
                {
                    devices.Add(new iCloudDeviceInfo { UDID = backup.UDID, DeviceType = backup.DeviceType });
                }
                List<iCloudBackupInfo> backups = devices[devices.Count - 1].Backups;
                backups.Add(new iCloudBackupInfo { DeviceIndex = devices.Count - 1, FileIndex = backups.Count, BackupTime = backup.BackupTime,
                    DisplayName = backup.DeviceName + " (" + backup.DeviceType + ")", BackupSize = (ulong)backup.PackageSize, OSVersion = backup.OsVersion });
            }
            return devices;
        }

        /// <summary>
        /// The files of one data type of a backup.
        /// </summary>
        public List<iCloudFile> GetFiles(int deviceIndex, int fileIndex, string type)
        {
            List<DownloadRecord> backups = iCloudAccountFolder.Backups();
            string udid = GetDevices()[deviceIndex].UDID;
            return iCloudAccountFolder.Files(backups.FindAll(delegate(DownloadRecord b) { return b.UDID == udid; })[fileIndex].PackagePath, type);
        }

        public byte[] ReadChunk(iCloudFile file, long offset, int count)
        {
            return iCloudAccountFolder.ReadChunk(file, offset, count);
        }

        private class LogIn : ILogInICloud
        {
            private ILoginDelegate loginDelegate;

            public bool SignedIn;

            public void SetLoginDelegate(ILoginDelegate loginDelegate)
            {
                this.loginDelegate = loginDelegate;
            }

            /// <summary>
            /// Answers through the delegate before it returns 0.
            /// </summary>
            public int LoginICloud(string accountId, string password, string verificationCode)
            {
                int result = iCloudAccountFolder.SignIn(accountId, password, verificationCode);
                SignedIn = result == 0;
                if (SignedIn)
                    loginDelegate.LoginSuccessful();
                else
                    loginDelegate.VerifyFailure((uint)(result == 1 ? iCloudErrorCode.UserOrPasswordError : iCloudErrorCode.ProtectedWithTwoStepVerification));
                return 0;
            }
        }
    }
}
