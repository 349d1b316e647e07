/*
 * Fetches the account's iCloud backup list through iCloudMacIbxManager. OnWork first computes a
 * download root. It then fetches the packets and maps the reply to ErrorCode and ErrorText; only
 * on success does it build the lists. The builder adds every complete snapshot to backupInfoList
 * and picks the newest complete snapshot per device for latestbackupInfoList.
 * UpdateBackupInfosDownloadState then matches both lists against saved download records, copying
 * download state or replacing entries whose package path differs.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Device.iCloudBackup.iCloudMac;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class MacGetBackupInfoTask : AsyncTask, IiCloudGetBackupInfoTask
    {
        /// <summary>
        /// Holds every complete snapshot of every device.
        /// </summary>
        private List<IiCloudBackupFileInfo> backupInfoList = new List<IiCloudBackupFileInfo>();
        /// <summary>
        /// Holds one entry per device: the newest complete snapshot. It starts as the same object
        /// that is in backupInfoList.
        /// </summary>
        private List<IiCloudBackupFileInfo> latestbackupInfoList = new List<IiCloudBackupFileInfo>();
        /// <summary>
        /// Recomputed at the start of each OnWork and passed to every BackupFileInfo that is
        /// created.
        /// </summary>
        private string downloadRootPath;

        public MacGetBackupInfoTask(SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
        }

        protected override bool OnWork(object workUserState)
        {
            bool isSucceed = false;

            downloadRootPath = iCloudDownloadUtils.GetNewBackupDir(iCloudBackupManager.LoginAccountId);

            IbxBackupInfoPacket devBackupInfos = null;
            IbxOperationPacket operationPacket = iCloudMacIbxManager.GetiCloudBackupFiles(out devBackupInfos);
            // The lists are built only when the reply is a get-info success; otherwise they keep
            // whatever they held before.
            isSucceed = IbxGetBackupFilesResult(operationPacket);
            if (isSucceed)
            {
                GetDeviceAndBackupInfos(devBackupInfos);

                UpdateBackupInfosDownloadState();
            }            

            return isSucceed;
        }

        public ICollection<IiCloudBackupFileInfo> BackupInfos
        {
            // Returns the live list rather than a copy.
            get { return this.backupInfoList; }
        }

        public ICollection<IiCloudBackupFileInfo> LatestBackupInfos
        {
            get { return this.latestbackupInfoList; }
        }

        /// <summary>
        /// Walks backup infos, then devices, then snapshots. Both lists are cleared first; a null
        /// packet leaves them empty.
        /// </summary>
        private void GetDeviceAndBackupInfos(IbxBackupInfoPacket ibxBackupInfos)
        {
            backupInfoList.Clear();
            latestbackupInfoList.Clear();
            if (ibxBackupInfos != null)
            {
                BackupFileInfo latestBackupInfo = null;
                foreach (IbxBackupInfo ibi in ibxBackupInfos.BackupInfos)
                {
                    foreach (IbxDeviceInfo ibdi in ibi.DeviceInfos)
                    {
                        string UDID = ibdi.udid;
                        string type = ibdi.type;

                        // The latest entry and the size sum are reset for each device, so nothing
                        // carries over from the previous device.
                        latestBackupInfo = null;
                        long size = 0;
                        foreach (IbxSnapshotInfo ibsi in ibdi.SnapshotInfos)
                        {
                            // Snapshots whose is_complete is not 1 are skipped; they are neither
                            // listed nor counted in the size.
                            if (1 != ibsi.is_complete)
                            {
                                continue;
                            }
                            // The sum covers every complete snapshot of the device. For example,
                            // sizes 10 and 30 give the latest entry a total of 40, while each
                            // listed entry keeps its own size.
                            size += ibsi.size;
                            BackupFileInfo bi = BackupFileInfo.Create(iCloudBackupManager.LoginAccountId, downloadRootPath, UDID, type, ibsi.device_name,
                               ibsi.last_backup_time, ibsi.os_version, ibsi.size);                                                    
                            backupInfoList.Add(bi);
                            if (latestBackupInfo == null)
                            {
                                latestBackupInfo = bi;
                            }
                            else if (bi.CreationTime > latestBackupInfo.CreationTime)
                            {
                                latestBackupInfo = bi;
                            }
                        }
                        // A device with no complete snapshot contributes nothing to the latest
                        // list.
                        if (latestBackupInfo != null)
                        {
                            latestBackupInfo.UpdateTotalSize(size);
                            latestbackupInfoList.Add(latestBackupInfo);
                        }
                    }
                }
            }
            else
            {
                Loger.Error("<MacGetBackupInfoTask> IbxBackupInfoPacket is null.");
            }
           
        }

        private void UpdateBackupInfosDownloadState()
        {
            // The records are fetched once and iterated twice, once for each list.
            IEnumerable<DownloadRecord> records = iCloudDownloadUtils.GetAllBackupRecords();
            foreach (DownloadRecord record in records)
            {
                // A record matches an entry when the UDIDs are equal, the AppleID equals the login
                // account ignoring case, and the backup times are exactly equal. Only the first
                // match per record is handled.
                foreach (BackupFileInfo backupInfo in backupInfoList)
                {
                    if (String.Compare(backupInfo.UDID, record.UDID) != 0)
                    {
                        continue;
                    }
                    if (String.Compare(iCloudBackupManager.LoginAccountId, record.AppleID, true) != 0)
                    {
                        continue;
                    }
                    if (DateTime.Compare(backupInfo.CreationTime, record.BackupedTime) != 0)
                    {
                        continue;
                    }
                    if (String.Compare(backupInfo.PackagePath, record.PackagePath, true) != 0)
                    {
                        Loger.Info("<MacGetBackupInfoTask> backup info:" + backupInfo.PackagePath + ",record:" + record.PackagePath);
                        // The entry is removed while the list is being enumerated. The immediate
                        // break stops the enumeration from resuming, which would otherwise throw.
                        // The replacement is appended at the end, so list order changes.
                        backupInfoList.Remove(backupInfo);
                        backupInfoList.Add(new BackupFileInfo(record));
                        break;
                    }
                    // When the package paths agree, only the download state is copied from the
                    // record.
                    backupInfo.DownloadState = (iCloudBackupDownloadState)record.DownloadState;
                    break;
                }
            }

            // Latest entries share objects with the full list, so the first pass may already have
            // set their state. If the first pass replaced an entry, the latest list still holds
            // the old object, and this pass replaces it with its own new BackupFileInfo.
            foreach (DownloadRecord record in records)
            {
                foreach (BackupFileInfo backupInfo in latestbackupInfoList)
                {
                    if (String.Compare(backupInfo.UDID, record.UDID) != 0)
                    {
                        continue;
                    }
                    if (String.Compare(iCloudBackupManager.LoginAccountId, record.AppleID, true) != 0)
                    {
                        continue;
                    }
                    if (DateTime.Compare(backupInfo.CreationTime, record.BackupedTime) != 0)
                    {
                        continue;
                    }
                    if (String.Compare(backupInfo.PackagePath, record.PackagePath, true) != 0)
                    {
                        Loger.Info("<MacGetBackupInfoTask> latest info:" + backupInfo.PackagePath + ",record:" + record.PackagePath);
                        latestbackupInfoList.Remove(backupInfo);
                        latestbackupInfoList.Add(new BackupFileInfo(record));
                        break;
                    }
                    backupInfo.DownloadState = (iCloudBackupDownloadState)record.DownloadState;
                    break;
                }
            }
        }

        /// <summary>
        /// Only MT_GETINFO_SUCCESS returns true. Recognized failures set ErrorCode and ErrorText.
        /// Unknown operations or messages are only logged and leave ErrorCode unchanged. A null
        /// packet sets ErrorCode to 1.
        /// </summary>
        private bool IbxGetBackupFilesResult(IbxOperationPacket operationPacket)
        {
            bool isSucceed = false;

            if (operationPacket != null)
            {
                if (String.Compare(operationPacket.operation, "OP_GET_BACKUP_INFO") == 0)
                {
                    if (String.Compare(operationPacket.message, "MT_GETINFO_SUCCESS") == 0)
                    {
                        ErrorCode = RawError.Success;
                        ErrorText = string.Empty;
                        isSucceed = true;
                    }
                    else if (String.Compare(operationPacket.message, "MT_GETINFO_ICLOUD_SERVICE_UNAVAILABLE") == 0)
                    {
                        ErrorCode = RawError.MobileMeTermsOfServiceUpdate;
                        ErrorText = iCloudErrorCode.MobilemeTermsOfServiceUpdate.ToString();
                    }
                    else if (String.Compare(operationPacket.message, "MT_GETINFO_NO_BACKUPS") == 0)
                    {
                        // NoBackupFiles is cast straight to int as the error code.
                        ErrorCode = (int)iCloudErrorCode.NoBackupFiles;
                        ErrorText = iCloudErrorCode.NoBackupFiles.ToString();
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_NETWORK_PROBLEM) == 0)
                    {
                        ErrorCode = RawError.NetWorkHangOn;
                        ErrorText = iCloudErrorCode.UrlNetworkProblem.ToString();
                    }
                    else
                    {
                        Loger.Error("<MacGetBackupInfoTask> error operation:" + operationPacket.operation + ",message:" + operationPacket.message);
                    }
                }
                else
                {
                    Loger.Error("<MacGetBackupInfoTask> error operation:" + operationPacket.operation + ",message:" + operationPacket.message);
                }
            }
            else
            {
                ErrorCode = 1;
                ErrorText = "error:not read ibx data.";
                Loger.Error("<MacGetBackupInfoTask> error:" + ErrorText);
            }

            return isSucceed;
        }
    }
}
