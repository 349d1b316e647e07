/*
 * Locates the local browser history database of an iCloud backup device and reports whether it can
 * be used. OnWork picks the path by iOS major version and stores it in BrowserHistoryDBPath, which
 * BrowserHistoryLoadDBTask passes to the parse and recovery tasks. The task succeeds only when
 * that file exists and is non-empty.
 */
using System;
using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iPhone.MobileData;
using ZALRELIN.Device.iPhone;


namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 浏览器历史下载任务
    /// </summary>
    class BrowserHistoryDownloadDBTask : AsyncTask
    {
        public BrowserHistoryDownloadDBTask(BrowserHistoryManager owner, SyncLoadKind loadKind, DateTime parentTaskStartTime, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadKind = loadKind;
            // The start time of the enclosing load task, supplied from its ParentTaskStartTime.
            this.parentTaskStartTime = parentTaskStartTime;
        }


        //所属Manager
        private BrowserHistoryManager owner;

        //浏览器历史数据库路径
        private string browserHistoryDBPath;

        //浏览器历史的加载类型
        private SyncLoadKind loadKind;

        //父任务开始时间
        private DateTime parentTaskStartTime;

        protected override bool OnWork(object workUserState)
        {
            // BrowserHistoryDBPath stays null until this line runs, so read it only after the task
            // has worked.
            this.browserHistoryDBPath = GetLocalDBPath(this.Owner.Device);
            bool needDownload = false;

            FileInfo fileInfo = new FileInfo(browserHistoryDBPath);
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                needDownload = fileInfo.LastWriteTime < this.parentTaskStartTime;
            }
            else
            {
                needDownload = true;
            }

            // Example: a missing file or a zero-byte file gives false, and
            // BrowserHistoryLoadDBTask then skips parsing and recovery.
            return fileInfo.Exists && (fileInfo.Length >= 1);
        }

        /// <summary>
        /// Major version 5 or later uses BrowserHistoryDBFullPath_iOS5. So 4.3 resolves to
        /// BrowserHistoryDBFullPath, and 5.0 and later to the iOS5 path.
        /// </summary>
        public static string GetLocalDBPath(iCloudDevice device)
        {
            string localPath;
            if (device.Version.Major >= 5)
            {
                localPath = device.BackupDirectoryInfo.BrowserHistoryDBFullPath_iOS5;
            }
            else
            {
                localPath = device.BackupDirectoryInfo.BrowserHistoryDBFullPath;
            }
            return localPath;
        }

        public BrowserHistoryManager Owner
        {
            get { return owner; }
        }

        public string BrowserHistoryDBPath
        {
            get { return browserHistoryDBPath; }
        }
    }
}
