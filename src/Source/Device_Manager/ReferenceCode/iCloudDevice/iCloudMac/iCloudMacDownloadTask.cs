/*
 * Downloads one device's iCloud backup through iCloudMacIbxManager. OnWork recreates the "dec"
 * folder under the download path for the account and device, then calls the download with
 * IbxDownloadCallBack. That callback sets isSuccess, reports progress and records network errors.
 * On success, the backup info is marked fully downloaded with the selected types, and the task
 * result becomes whether the DownloadRecord could be saved. Cancelling kills the Ibx process while
 * the task is still running.
 */
using System;

using ZALRELIN.Device.iCloudBackup.iCloudMac;
using ZALRELIN.Common;
using System.IO;
using ZALRELIN.Device.Utilities;

namespace ZALRELIN.Device.iCloudBackup
{
    //下载任务
    internal class MaciCloudDownloadTask:AsyncTask
    {
        private BackupFileInfo backupInfo;
        private iCloudBackupContentTypes selectDownloadType;

        /// <summary>
        /// Reset at the start of OnWork and set to true only by a download-success message in the
        /// callback.
        /// </summary>
        private bool isSuccess;
        public MaciCloudDownloadTask(BackupFileInfo backupInfo, iCloudBackupContentTypes selectDownloadType,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.backupInfo = backupInfo;
            this.selectDownloadType = selectDownloadType;
        }

        protected override bool OnWork(object workUserState)
        {
            Loger.Info("<MaciCloudDownloadTask> OnWork");
            isSuccess = false;
            // The path is built as DownloadFolderPath/LoginAccountId/UDID/dec.
            string folderPath = Path.Combine(iCloudBackupManager.DownloadFolderPath, iCloudBackupManager.LoginAccountId);
            folderPath = Path.Combine(folderPath, backupInfo.UDID);
            folderPath = Path.Combine(folderPath, "dec");
           
            Loger.Info("<MaciCloudDownloadTask> delete path:" + folderPath);
            // A failure to delete is only logged, and work continues. The folder is recreated only
            // if it is actually gone.
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception e)
            {
                Loger.Info("<MaciCloudDownloadTask> delete path error:" + e.Message);
            }

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // isSuccess is read right after this call and a 100 ms sleep. The outcome therefore
            // depends on the callback having reported success by then.
            iCloudMacIbxManager.DownloadiCloudBackupFile(backupInfo.UDID, IbxDownloadCallBack);
            Sleep(100);
            Loger.Info("<MaciCloudDownloadTask> OnWork :" + isSuccess);
            if (isSuccess)
            {                
                backupInfo.DownloadState = iCloudBackupDownloadState.All;
                string strTypes = this.selectDownloadType.ToString();
                // If the selected types name several flags, ToString joins them with ", ".
                // Replacing the commas gives, for example, "A, B" becomes "A| B", with the space
                // kept.
                strTypes = strTypes.Replace(',', '|');
                backupInfo.DownloadedTypeList = strTypes;
                DownloadRecord record = new DownloadRecord(this.backupInfo);
                record.Composited = true;
                // After a successful download, the task result is whether the record was saved.
                isSuccess = record.Save();
            }
            return isSuccess;
        }

        public override  void Cancel()
        {
            // The Ibx process is killed only while the task has not completed; base.Cancel runs in
            // every case.
            if (!IsCompleted)
            {
                iCloudMacIbxManager.KillIbx();
            }
            base.Cancel();
        }
        /// <summary>
        /// Dispatches first on the operation, which must be the download operation, and then on the
        /// message. Null or unknown packets are only logged.
        /// </summary>
        public void IbxDownloadCallBack(IbxOperationPacket operationPacket)
        {
            if (operationPacket != null)
            {
                if (String.Compare(operationPacket.operation, IbxOperation.IBX_OP_DOWNLOAD) == 0)
                {
                    if (String.Compare(operationPacket.message, IbxMessage.MT_DOWNLOAD_BEGIN) == 0)
                    {
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_DOWNLOAD_SUCCESS) == 0)
                    {
                        isSuccess = true;
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_DOWNLOAD_UPDATE_PROGRESS) == 0)
                    {
                        // Progress is reported only while downloaded < total. This also avoids a
                        // zero total. Integer division truncates, so 250 of 1000 gives 25 and 999
                        // of 1000 gives 99.
                        if (operationPacket.downloaded < operationPacket.total)
                        {
                            int percent = (int)(operationPacket.downloaded * 100 / operationPacket.total);
                            OnProgress(operationPacket.downloaded, operationPacket.total, percent, null);
                        }
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_USER_CANCEL) == 0)
                    {
                        Loger.Trace("<MaciCloudDownloadTask> cancel:" + operationPacket.message);
                    }
                    else if (String.Compare(operationPacket.message, IbxMessage.MT_NETWORK_PROBLEM) == 0)
                    {
                        // A network problem sets ErrorCode and ErrorText but leaves isSuccess
                        // false, so OnWork reports failure.
                        ErrorCode = RawError.NetWorkHangOn;
                        ErrorText = iCloudErrorCode.UrlNetworkProblem.ToString();
                    }
                    else
                    {
                        Loger.Trace("<MaciCloudDownloadTask> not valid message:" + operationPacket.message);
                    }
                }
                else
                {
                    Loger.Trace("<MaciCloudDownloadTask> not valid operation:" + operationPacket.operation);
                }
            }
            else
            {
                Loger.Info("<MaciCloudDownloadTask>  IbxOperationPacket is null.");
            }
        }
    }
}
