/*
 * Coordinates Viber data for an iCloud backup: a thread list, a call-log list, and a Transaction
 * that collects their save tasks. Items and lists queue tasks with AddTaskDelayCommit, and Commit
 * runs them as one batch. When a commit has tasks, OnCommiting marks the thread statistics dirty,
 * so MsgCount recounts instead of using a cached value. ClearAll loads the threads if needed, then
 * clears them inside a transaction and commits. PrepareSave chooses between a load and a full
 * clear depending on the purpose. maxThreadId and maxMsgId are counters shared with the threads
 * and lists for handing out new ids.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class ViberManager : IViberManager
    {
        iCloudDevice device;

        /// <summary>
        /// Raised by each ViberThread built from a record, so ids given by ViberThreadList.Add are
        /// larger than any loaded id.
        /// </summary>
        internal int maxThreadId;
        internal int maxMsgId;
        ViberThreadList threads;
        ViberCallLogList callList;
        Transaction transaction;

        public ViberManager(iCloudDevice device)
        {
            this.device = device;
            threads = new ViberThreadList(this);
            callList=new ViberCallLogList(this);
            transaction = new Transaction();
            // OnCommiting runs when the transaction commits its queued tasks.
            transaction.Commiting += new AsyncTaskWorkCallback(OnCommiting);
        }

        ~ViberManager()
        {
            Dispose(false);
        }

        #region IRecoveryMsgResManager Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose rolls back pending tasks; the finalizer path does nothing.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                transaction.Rollback();
            }
        }

        public bool InTransaction { get { return transaction.InTransaction; } }

        public int BatchCount { get { return -1; } }

        /// <summary>
        /// Always reports success after starting the transaction.
        /// </summary>
        public bool BeginTransaction()
        {
            transaction.Begin();
            return true;
        }

        public void Rollback()
        {
            transaction.Rollback();
        }

        public IAsyncTask Commit()
        {
            // Passes -1 as the batch count with no callback.
            return Commit(-1, null, null);
        }

        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {
            return transaction.Commit(-1, callback, userState);
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler callback, object userState)
        {
            return transaction.Commit(batchCount, callback, userState);
        }

        internal void AddTask(AsyncTask task)
        {
            transaction.AddTask(task);
        }

        internal void AddTaskDelayCommit(AsyncTask task)
        {
            transaction.AddTaskDelayCommit(task);

        }

        public IAsyncTask WaitCommit(SyncCompletedHandler callback, object userState)
        {
            return transaction.WaitCommit(callback, userState);
        }

        /// <summary>
        /// Does work only when tasks are being committed, and its result is DoCommit's, which is
        /// always true.
        /// </summary>
        private bool OnCommiting(AsyncTask task, object userState)
        {
            if (transaction.CommitingTaskCount > 0)
            {
                return DoCommit(task, null);
            }
            return true;
        }

        private bool DoCommit(AsyncTask task, object userState)
        {
            bool result = true;

            // Marks the thread statistics stale, so the next MsgCount recounts messages from the
            // threads.
            threads.MarkStatDirtied();

            return result;
        }

        public IAsyncTask ClearAll(bool needLoad, SyncCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);
            // Loads threads that are not yet synced, so the clear applies to the whole list and
            // not just to what is in memory. The load task is added ahead of the clear worker.
            if (needLoad && this.threads.SyncState != SyncState.Synced)
            {
                task.Add(threads.GetLoadTask(null, null));
            }
            task.Add(new AsyncTask(new AsyncTaskWorkCallback(ClearWorker), null));
            task.Start();
            return task;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return ClearAll(true, completed, userState);
        }

        private bool ClearWorker(AsyncTask task, object userState)
        {
            // 已发过ViberThreadList.Load，但没有任何Viber信息，没有任何需要清除的信息
            if (this.threads.SyncState == SyncState.Synced && this.threads.Count == 0)
            {
                return true;
            }

            this.BeginTransaction();
            this.threads.Clear();
            // Waits on the commit, and its outcome becomes this worker's result.
            return task.WaitTaskDone(this.Commit(new SyncCompletedHandler(OnClearAll), null));
        }

        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            // The statistics are made stale whatever the outcome. Only a completed commit accepts
            // the changes, bumps the list version and marks it Synced; any other result sets Miss.
            this.threads.MarkStatDirtied();
            if (e.Result == SyncResult.Completed)
            {
                this.threads.AcceptChanges();
                this.threads.IncVersion();
                this.threads.SyncState = SyncState.Synced;
            }
            else
            {
                this.threads.SyncState = SyncState.Miss;
            }
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Send and SendUpdate need only the current threads: a synced list gets a task built
            // with a true result, and otherwise the threads are loaded. Update clears everything
            // first, loading if needed. Any other purpose throws.
            switch (purpose)
            {
                case PurposeOfPrepareSave.Send:
                case PurposeOfPrepareSave.SendUpdate:
                    if (threads.SyncState == SyncState.Synced)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }

                    return threads.Load(completed, userState);

                case PurposeOfPrepareSave.Update:
                    return ClearAll(true, completed, userState);

                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        #endregion

        #region IRecoveryViberManager Members

        public iCloudDevice Device { get { return device; } }
        IViberCallLogList IViberManager.CallLogs { get { return callList; } }
        public ViberCallLogList CallLogs { get { return callList; } }
        IMsgThreadList IMsgResManager.Threads { get { return threads; } }
        /// <summary>
        /// Uses the cached statistic while it is clean. Otherwise it sums message counts over all
        /// threads, which gives 0 if the thread list is not synced.
        /// </summary>
        public int MsgCount{
            get {
                if (!threads.StatItem.IsDirtied)
                {
                    return threads.StatItem.Count;
                }
                else
                {
                    int totalMsgCount = 0;
                    if (threads.SyncState == SyncState.Synced) {
                        foreach (ViberThread item in threads) {
                            totalMsgCount += item.Items.Count;
                        }
                    }
                    return totalMsgCount;
                }
            }
        }

        public ViberThreadList Threads { get { return threads; } }

        #endregion
    }
}
