/*
 * Top-level list of apps that have backup documents. Load gets an AppDocLoadTask from GetLoadTask
 * and starts it. That task fills this list and updates SyncState through the public setter as it
 * runs. Both Save overloads throw NotSupportedException.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocumentList : DataItemList<AppDocumentItem, IAppDocumentItem>, IAppDocumentList
    {
        AppDocumentManager owner;
        SyncState syncState = SyncState.NeverSynced;

        public AppDocumentList(AppDocumentManager owner)
        {
            this.owner = owner;
        }

        #region IAppDocumentList 成员

        public IAppDocumentItem Add(string appId, string appName, string sandboxName)
        {
            var app = new AppDocumentItem(owner, appId, appName, sandboxName);
            Add(app);
            return app;
        }

        /// <summary>
        /// Scans the list in order and returns the first item whose AppId is equal, or null if
        /// there is none.
        /// </summary>
        public IAppDocumentItem Find(string appId)
        {
            foreach (IAppDocumentItem item in this)
            {
                if (item.AppId == appId)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
        #region IMobileWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            var task = GetLoadTask(completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Returns the task without starting it, so the caller decides when it runs; Load creates
        /// the task and starts it in one step.
        /// </summary>
        public AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AppDocLoadTask(owner, completed, userState);
        }

        #endregion
        #region IMobileSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecoverAndCoexit; }
        }

        #endregion
    }
}
