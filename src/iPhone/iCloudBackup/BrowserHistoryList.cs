/*
 * Holds the browser history entries of an iCloud backup device and loads them through a nested
 * task chain. Load wraps OnLoadWorker in a low-priority task. The worker locks SyncRoot, clears
 * the list, and runs BrowserHistoryLoadDBTask, which locates the database, parses it, and can run
 * recovery, all adding into this list. OnAddItem keeps maxId at the highest Id it sees, and Add
 * numbers new entries from it. Both Save overloads end in NotImplementedException.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class BrowserHistoryList : DataItemList<BrowserHistory, IBrowserHistory>, IBrowserHistoryList
    {
        internal BrowserHistoryList(BrowserHistoryManager owner)
        {
            this.owner = owner;
        }

        private BrowserHistoryManager owner;

        private SyncState syncState;

        /// <summary>
        /// Highest Id among items seen by OnAddItem, and advanced again by Add. Reset does not
        /// lower it.
        /// </summary>
        private int maxId;
        /// <summary>
        /// 重置状态
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Init;
            this.ListClear();
        }

        /// <summary>
        /// Runs the base add logic first, then raises maxId if this item's Id is larger.
        /// </summary>
        protected override void OnAddItem(BrowserHistory item)
        {
            base.OnAddItem(item);
            if (item.Id > this.maxId)
            {
                this.maxId = item.Id;
            }
        }

        #region IBrowserHistoryList 成员

        /// <summary>
        /// OnAddItem runs before the id is assigned, so the increment itself advances maxId.
        /// Example: maxId 12 gives the new entry Id 13, and maxId becomes 13.
        /// </summary>
        public IBrowserHistory Add(string title, string url, DateTime visitTime)
        {
            BrowserHistory history = new BrowserHistory(this.owner, title, url, visitTime);
            this.Add(history);
            history.Id = ++this.maxId;
            return history;
        }

        /// <summary>
        /// Linear search that returns the first entry with the given Id, or null. The recovery task
        /// uses it to decide which scanned rows to add.
        /// </summary>
        public IBrowserHistory Find(int id)
        {
            foreach (BrowserHistory history in this)
            {
                if (history.Id == id)
                {
                    return history;
                }
            }
            return null;
        }
        #endregion

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return this.Load(MobileResLoadWay.Normal, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return this.GetLoadTask(SyncLoadKind.App, loadWay, completed, userState).Start(ExpectTaskState.LowPriority);
        }

        public AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, this.OnLoadWorker, loadKind, loadWay, completed, userState);
        }

        private bool OnLoadWorker(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            // SyncRoot is held for the whole load, so other code that locks SyncRoot waits until
            // locating, parsing and recovery have finished.
            lock (this.SyncRoot)
            {
                this.syncState = SyncState.Loading;
                bool result = false;
                this.ListClear();
                BrowserHistoryLoadDBTask loadTask = new BrowserHistoryLoadDBTask(this.owner, loadKind, loadWay, null, null);
                // Runs the load chain as step DataLoadEx and gives it all of the outer task's
                // remaining progress weight.
                result = task.ExecuteTask(loadTask, null, TaskStep.DataLoadEx, task.RemainWeight);
                this.AcceptChanges();
                if (result)
                {
                    // The list version is bumped only when the load succeeds.
                    this.IncVersion();
                    this.syncState = SyncState.Loaded;
                }
                else
                {
                    this.syncState = SyncState.Error;
                }
                return result;
            }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Forwards with no per-item callback to the three-argument overload.
            return this.Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            throw new NotImplementedException();
        }

        #region IMobileListSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Load
                    | MobileSyncMethods.Save
                    | MobileSyncMethods.Clear;
            }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
            // The setter is internal, so code outside this assembly can only read the state.
            internal set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Async; }
        }
        #endregion
    }
}
