/*
 * Holds the Viber call-log items of an iCloud backup and can add, find, load and save them. New
 * calls get a random integer id, and Find searches the list in order. Loading starts a
 * LoadViberCallListTask right away. Saving sorts the list by time, then id, and wraps one save
 * task per changed item in a MultiAsyncTask. That task is queued on the owning ViberManager's
 * transaction and runs when the transaction commits.
 */
using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Viber;

namespace ZALRELIN.Device.iCloudBackup
{
    class ViberCallLogList : DataItemList<ViberCallItem, ICallItem>, IViberCallLogList
    {
        ViberManager owner;
        SyncState syncState;

        public ViberCallLogList(ViberManager owner)
        {
            this.owner = owner;
        }

        #region IRecoveryViberCallLogList Members

        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            // Seeds a new Random from a fresh GUID's hash and takes one non-negative int as the
            // id. Nothing checks it against existing ids.
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            int id = rand.Next();
            ViberCallItem item = new ViberCallItem(owner, id, number, time, duration, calltype);
            base.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan that returns the first item whose Id matches, or null; with equal ids the
        /// earlier item wins.
        /// </summary>
        public ICallItem Find(int id)
        {
            foreach (ICallItem item in this)
            {
                if (((IIntIdKeyDataItem)item).Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region IRecoveryResLoader Members

        /// <summary>
        /// Both Load overloads start their task at once and return it; this one uses the default
        /// load way.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            var task = GetLoadTask(SyncLoadKind.Full, default(MobileResLoadWay), completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            var task = GetLoadTask(SyncLoadKind.Full, loadWay, completed, userState);
            task.Start();
            return task;
        }

        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(SyncLoadKind.Full, default(MobileResLoadWay), completed, userState);
        }

        /// <summary>
        /// loadKind is accepted but not passed on; only the load way reaches LoadViberCallListTask.
        /// </summary>
        internal AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return new LoadViberCallListTask(this, loadWay, completed, userState);
        }

        #endregion

        #region IRecoveryResSaver Members

        /// <summary>
        /// Passes a null item callback, so only the overall completion is reported.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userStat)
        {
            return Save(callback, null, userStat);
        }

        /// <summary>
        /// Queues the save for the manager's next commit instead of starting it.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            var task = GetSaveTask(completed, itemCallback, userState);
            owner.AddTaskDelayCommit(task);
            return task;
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);
            // Sorts the whole list before taking changes, so child tasks are added oldest call
            // first.
            ListSort(new Comparison<ViberCallItem>(ComparerByTime));
            foreach (ViberCallItem item in GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            return task;
        }

        /// <summary>
        /// Orders by Time, then by Id for equal times. For example, two calls at 10:00 with ids 9
        /// and 4 come out as 4, then 9.
        /// </summary>
        private int ComparerByTime(ViberCallItem a, ViberCallItem b)
        {
            int result = a.Time.CompareTo(b.Time);
            if (result == 0)
            {
                result = a.Id.CompareTo(b.Id);
            }
            return result;
        }

        #endregion

        #region IRecoveryViberCallLogList Members

        public ViberManager Owner { get { return this.owner; } }

        #endregion

        #region IMobileSync Members

        /// <summary>
        /// Load, Append and Update are listed as supported methods, while Delete is not.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Load | MobileSyncMethods.Append | MobileSyncMethods.Update; } }

        #endregion
        #region IMobileReadSync Members

        public SyncState SyncState { get { return this.syncState; } set { syncState = value; } }
        #endregion

        #region IMobileSync Members

        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load | MobileSyncSupports.Save; } }

        #endregion
    }
}
