/*
 * Owns the note folders loaded from an iCloud backup and the id counter that new folders draw from
 * and added notes raise. Load starts a task that clears the folders, picks the notes database for
 * the device's iOS version, and records its size. That task runs the parse task and, when recovery
 * is requested, the recovery task. The load state becomes Loaded or Error from the parse result
 * alone.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    class NotesManager : INotesManager
    {
        iCloudDevice device = null;
        NoteFolderList folders;
        long dbSize;
        /// <summary>
        /// The id counter starts at 10 and IncId pre-increments, so the first id it hands out is
        /// 11.
        /// </summary>
        int maxId = 10;
        public NotesManager(iCloudDevice device)
        {
            this.device = device;
            folders = new NoteFolderList(this);
        }

        internal int IncId()
        {
            return ++maxId;
        }

        internal void UpdateMaxId(int id)
        {
            // Only raises the counter, so negative recovery ids and lower ids leave it unchanged.
            if (id > maxId)
                maxId = id;
        }

        #region INotesManager Members
        public NoteFolderList Folders { get { return folders; } }
        INoteFolderList INotesManager.Folders
        {
            get { return Folders; }
        }
        #endregion

        #region IMobileResManager Members
        public iCloudDevice Device { get { return device; } }
        public SyncState SyncState { get; private set; }

        public int SyncVersion { get { return Folders.SyncVersion; } }

		public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.LoadFromDevice | MobileSyncSupports.LoadFromPC;
			}
		}

		#endregion

        public long DBSize
        {
            get { return dbSize; }
            internal set { dbSize = value; }
        }

        #region IMobileReadSync Members
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return Load(MobileResLoadWay.Normal, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(SyncLoadKind.All, loadWay, completed, userState).Start(ExpectTaskState.Idle);
        }

        /// <summary>
        /// Builds the load task without starting it; the load kind and way are passed through to
        /// OnLoadWorker.
        /// </summary>
        public AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, OnLoadWorker, loadKind, loadWay, completed, userState);
        }

        bool OnLoadWorker(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            Loger.Info("<iCloud_Notes> OnLoadWorker");
            this.SyncState = SyncState.Loading;
            bool result = false;
            // Folders are emptied before reading so that a repeated load does not duplicate them.
            Folders.ListClear();
            string dbFile = Device.BackupDirectoryInfo.NotesDBFullPath;
            // Major version 9 or higher selects the iOS 9 database path; for example 10.3 uses it
            // and 8.4 keeps the default.
            if (Device.Version.Major >= 9)
            {
                dbFile = Device.BackupDirectoryInfo.NotesDBFullPath_iOS9;
            }
            // A missing database is logged and leaves result false, so the state ends as Error.
            if (!File.Exists(dbFile))
            {
				Loger.Error("<iCloud_Notes> OnLoad NotesDBFullPath not Exists." + dbFile);
            }
            else
            {
                FileInfo fileInfo = new FileInfo(dbFile);
                this.dbSize = fileInfo.Length;
                NotesDBParseTask parseTask = new NotesDBParseTask(this, dbFile);
                // The parse result alone decides success; the recovery task's outcome is not
                // checked.
                result = task.ExecuteTask(parseTask);
                if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.Recover))
                {
                    NotesDBRecoveryTask dbRecoveryTask = new NotesDBRecoveryTask(this, dbFile);
                    task.ExecuteTask(dbRecoveryTask);
                }
            }

			// Changes are accepted even after a failed or skipped parse.
			Folders.AcceptChanges();

            if (result)
                this.SyncState = SyncState.Loaded;
            else
                this.SyncState = SyncState.Error;

            // Counts notes across all folders, for the log line only.
            int count = 0;
			foreach (var item in Folders)
			{
				count += item.Items.Count;
			}
			Loger.Info("<iCloud_Notes> OnLoadWorker count :" + count);

            return result;
        }

        #endregion

        #region IMobileWriteSync Members
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Completion handler for clearing: on success it empties the folders and marks the state
        /// Loaded, otherwise Error.
        /// </summary>
        void Clear(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
            {
                folders.ListClear();
                SyncState = SyncState.Loaded;
            }
            else
                SyncState = SyncState.Error;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SaveToPC; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// On a successful save, folder changes are accepted; other results change nothing.
        /// </summary>
        void SaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
                folders.AcceptChanges();
        }
        #endregion
    }
}
