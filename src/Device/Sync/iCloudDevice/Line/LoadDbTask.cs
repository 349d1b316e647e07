/*
 * Finds the Line message database inside an iCloud backup and checks that it can be used. OnWork
 * asks GetLineDBPath for a path. That method reads the current account id from a fixed plist in
 * the backup, builds the app's relative database path from it and maps that path to a backup file.
 * IsLineDbExist then requires the file to be larger than 1024 bytes. The path and account id stay
 * in fields behind DBPath and AccountMid, so callers read them only after the task has run.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup.Line
{
    /// <summary>表示从<see cref="LineManager"/>中加载Line数据库路径的异步任务。</summary>
    internal class LoadLineDBTask : AsyncTask
    {
        /// <summary>
        /// Supplies the device whose backup directory is searched for the plist and the database.
        /// </summary>
        private LineManager owner;
        private string dbPath;
        /// <summary>
        /// Account id read from the plist; it is reset to empty at the start of every lookup.
        /// </summary>
        private string accountMid;

        /// <summary>初始化<see cref="LoadLineDBTask"/>类的新实例。</summary>
        public LoadLineDBTask(LineManager owner, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Succeeds only when a path was resolved, the file exists and it passes the size check. An
        /// empty path means the plist or its mid entry was missing.
        /// </summary>
        protected override bool OnWork(object userstate)
        {
            dbPath = GetLineDBPath();
            if (!string.IsNullOrEmpty(dbPath) && File.Exists(dbPath))
            {
                return IsLineDbExist();
            }
            else
            {
                Loger.WriteLine("Line db path is null, please login line, first!", LogLevel.Error);
                return false;
            }
        }
        /// <summary>
        /// IsLineDbExist
        /// </summary>
        private bool IsLineDbExist()
        {
            // Exceptions from reading file info are logged rather than thrown, and the method then
            // returns false.
            try
            {
                if (!string.IsNullOrEmpty(dbPath))
                {
                    FileInfo fileinfo = new FileInfo(dbPath);
                    // A file of 1024 bytes or less counts as not holding a usable database, so an
                    // existing but tiny file still fails the task.
                    return fileinfo.Exists && fileinfo.Length > 1024;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("IsLineDbExist failed: " + dbPath, ex);
            }
            return false;
        }

        private string GetLineDBPath()
        {
            accountMid = string.Empty;
            string filepath = string.Empty;
            // The plist is found by a fixed backup file id; when the backup lacks it, the method
            // returns an empty string.
            string plistpath = owner.Device.BackupDirectoryInfo.GetBackupFilePath("57d414db0dcad3bdb4b651f0684b483343854064");
            if (File.Exists(plistpath))
            {
                //该plist包含了当前用户的mid
                NSDictionary pdic = NSDictionary.FromFile(plistpath);
                if (pdic != null)
                {
                    //获取mid
                    accountMid = pdic.TryGetString("mid");
                    if (!string.IsNullOrEmpty(accountMid))
                    {
                        //获取Line db路径
                        string dbfilepath = UnixPath.Combine("Library/Application Support/PrivateStore", string.Format("P_{0}",accountMid), "Messages", "Line.sqlite");
                        // The relative path, which for a mid of u1 is Library/Application
                        // Support/PrivateStore/P_u1/Messages/Line.sqlite, becomes a backup file id
                        // under the app's group domain. That id then resolves to a file in the
                        // backup directory.
                        string lineDBFileId = BackupService.GetBackupFileId("AppDomainGroup-group.com.linecorp.line", dbfilepath);
                        filepath = owner.Device.BackupDirectoryInfo.GetBackupFilePath(lineDBFileId);
                    }
                }
            }
            // Empty whenever any step fails, and OnWork treats that as the user not being logged
            // in.
            return filepath;
        }

        /// <summary>获取用于加载的Line数据库路径。</summary>
        public string DBPath
        {
            // Null until OnWork has run.
            get { return dbPath; }
        }

        /// <summary>
        /// Filled as a side effect of the path lookup; empty if the plist had no mid.
        /// </summary>
        public string AccountMid
        {
            get { return accountMid; }
        }
       
    }
}
