/*
 * Presents a backup folder on disk as a local device connection. Connecting means loading the
 * device information from that backup.
 */
using System;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class Connection : VirtualDeviceConnection
    {
        private iCloudDevice device;
        private BackupFileInfo backupInfo;

        public Connection(iCloudDevice device, ZALRELIN.Device.IOS.BackupFileInfo info)
            : base(new iCloudBackupBaseInfo(info), DeviceConnectionMode.Local)
        {
            this.device = device;
            this.backupInfo = info;
        }

        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // Connection can proceed only when the backup path is non-empty and names an existing
            // directory; otherwise DNotFound is returned.
            if (!string.IsNullOrEmpty(this.backupInfo.FilePath)
                && System.IO.Directory.Exists(this.backupInfo.FilePath))
            {

                return DeviceConnectPrepareStatus.PrepareOK;
            }

            return DeviceConnectPrepareStatus.DNotFound;
        }

        protected override bool DoConnect(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
        {
            // The device info load runs as a child task. Status becomes Connected and OnConnected
            // fires only when that load succeeds.
            bool loaded = task.ExecuteTask(this.device.DeviceInfo.GetLoadTask(null, null));

            if (loaded)
            {
                base.Status = ZALRELIN.Device.Connection.DeviceConnectionStatus.Connected;
                this.OnConnected(EventArgs.Empty);
            }

            return loaded;
        }

        public override double ReadTransferRate
        {
            get
            {
                // A fixed 104,857,600 (100 × 1024 × 1024), whatever the backup.
                return 100 * 1024 * 1024;
            }
        }

        public BackupFileInfo BackupInfo
        {
            get { return this.backupInfo; }
        }
    }
}
