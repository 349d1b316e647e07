// Stand-in for the "ibx" program that the Mac build runs (through iCloudMacIbxManager) to sign in to iCloud, list
// the backups and download one: it answers in ibx packets from the account that iCloudAccountFolder serves from the
// folder named by ICLOUD_ACCOUNT_FOLDER, and downloads by copying the backup's files in chunks.
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup.iCloudMac
{
    internal static class IbxProgram
    {
        private const int ChunkSize = 64 * 1024;
        private static volatile bool killed;

        public static void Kill()
        {
            killed = true;
        }

        public static IbxOperationPacket Login(string appleId, string password, string code)
        {
            int result = iCloudAccountFolder.SignIn(appleId, password, code);
            return Packet(IbxOperation.IBX_OP_LOGIN, result == 0 ? IbxMessage.MT_LOGIN_SUCCESS : result == 1 || !string.IsNullOrEmpty(code)
                ? IbxMessage.MT_LOGIN_USER_OR_PASSWORD_NOT_CORRECT : IbxMessage.MT_LOGIN_PROTECTED_WITH_TWO_STEP_VERIFICATION);
        }

        public static IbxOperationPacket GetBackups(string appleId, string password, string code, out IbxBackupInfoPacket infos)
        {
            infos = null;
            if (iCloudAccountFolder.SignIn(appleId, password, code) != 0)
            {
                return Login(appleId, password, code);
            }
            List<DownloadRecord> backups = iCloudAccountFolder.Backups();
            if (backups.Count == 0)
            {
                return Packet("OP_GET_BACKUP_INFO", "MT_GETINFO_NO_BACKUPS");
            }
            infos = new IbxBackupInfoPacket();
            IbxBackupInfo info = new IbxBackupInfo();
            infos.BackupInfos.Add(info);
            IbxDeviceInfo device = null;
            foreach (DownloadRecord backup in backups)
            {
                if (device == null || device.udid != backup.UDID)
                {
                    device = new IbxDeviceInfo { udid = backup.UDID, type = backup.DeviceType };
                    info.DeviceInfos.Add(device);
                }
                device.SnapshotInfos.Add(new IbxSnapshotInfo { is_complete = 1, size = backup.PackageSize, device_name = backup.DeviceName,
                    last_backup_time = backup.BackupTime, os_version = backup.OsVersion });
            }
            return Packet("OP_GET_BACKUP_INFO", "MT_GETINFO_SUCCESS");
        }

        /// <summary>
        /// Copies the latest backup of the device into the folder, answering a packet per chunk; returns when done or killed.
        /// </summary>
        public static void Download(string appleId, string password, string code, string udid, string folder, Action<IbxOperationPacket> output)
        {
            killed = false;
            DownloadRecord backup = iCloudAccountFolder.SignIn(appleId, password, code) == 0
                ? iCloudAccountFolder.Backups().FindLast(delegate(DownloadRecord b) { return b.UDID == udid; }) : null;
            if (backup == null)
            {
                output(Packet(IbxOperation.IBX_OP_DOWNLOAD, IbxMessage.MT_NETWORK_PROBLEM));
                return;
            }
            output(Packet(IbxOperation.IBX_OP_DOWNLOAD, IbxMessage.MT_DOWNLOAD_BEGIN));
            long downloaded = 0;
            byte[] chunk = new byte[ChunkSize];
            foreach (string file in Directory.GetFiles(backup.PackagePath, "*", SearchOption.AllDirectories))
            {
                if (Path.GetFileName(file) == DownloadRecord.FileName)
                {
                    continue;
                }
                string target = folder + file.Substring(backup.PackagePath.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                using (FileStream input = File.OpenRead(file))
                using (FileStream stream = File.Create(target))
                {
                    for (int count; (count = input.Read(chunk, 0, chunk.Length)) > 0; )
                    {
                        if (killed)
                        {
                            output(Packet(IbxOperation.IBX_OP_DOWNLOAD, IbxMessage.MT_USER_CANCEL));
                            return;
                        }
                        stream.Write(chunk, 0, count);
                        downloaded += count;
                        IbxOperationPacket progress = Packet(IbxOperation.IBX_OP_DOWNLOAD, IbxMessage.MT_DOWNLOAD_UPDATE_PROGRESS);
                        progress.downloaded = downloaded;
                        progress.total = backup.PackageSize;
                        output(progress);
                    }
                }
            }
            output(Packet(IbxOperation.IBX_OP_DOWNLOAD, IbxMessage.MT_DOWNLOAD_SUCCESS));
        }

        private static IbxOperationPacket Packet(string operation, string message)
        {
            return new IbxOperationPacket { operation = operation, message = message };
        }
    }
}
