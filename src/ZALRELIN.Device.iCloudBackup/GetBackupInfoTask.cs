using System;
using System.Collections.Generic;
using System.IO;
using IOSData;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The backups of the signed-in account from the iCloud engine (Windows), and the latest one of each device.
    /// </summary>
    internal class GetBackupInfoTask : AsyncTask, IiCloudGetBackupInfoTask
    {
        private List<iCloudData> dataList = new List<iCloudData>();
        private List<IiCloudBackupFileInfo> backupInfoList = new List<IiCloudBackupFileInfo>();
        private List<IiCloudBackupFileInfo> latestbackupInfoList = new List<IiCloudBackupFileInfo>();

        public GetBackupInfoTask(SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
        }

        protected override bool OnWork(object workUserState)
        {
            string packageBase = Path.Combine(iCloudBackupManager.DownloadFolderPath, iCloudBackupManager.LoginAccountId);
            foreach (iCloudDeviceInfo device in iCloudBackupManager.ICloudDownload.GetDevices())
            {
                iCloudData latest = null;
                foreach (iCloudBackupInfo backup in device.Backups)
                {
                    iCloudData data = new iCloudData(dataList, iCloudBackupManager.LoginAccountId, packageBase, device, backup);
                    dataList.Add(data);
                    backupInfoList.Add(data);
                    if (latest == null || data.BackupTime > latest.BackupTime)
                    {
                        latest = data;
                    }
                }
                if (latest != null)
                {
                    latestbackupInfoList.Add(latest);
                }
            }
            if (backupInfoList.Count == 0)
            {
                ErrorCode = (int)iCloudErrorCode.NoBackupFiles;
                ErrorText = iCloudErrorCode.NoBackupFiles.ToString();
                return false;
            }
            return true;
        }

        public ICollection<IiCloudBackupFileInfo> BackupInfos
        {
            get { return this.backupInfoList; }
        }

        public ICollection<IiCloudBackupFileInfo> LatestBackupInfos
        {
            get { return this.latestbackupInfoList; }
        }
    }
}
