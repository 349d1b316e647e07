/*
 * Coordinates Kik chat data inside an iCloud backup device. It owns the thread list, an account
 * object and one Transaction, plus counters for the highest thread and message ids seen. Threads,
 * messages and attachments queue their save tasks on this manager, which hands them to the
 * transaction so they run on commit. Clearing loads the threads if needed, empties the list inside
 * a transaction, queues a clear task and commits, then sets the list state from the result. The
 * transaction's Commiting event is routed here, so thread statistics are marked dirty before
 * queued work runs.
 */
using System;
using ZALRELIN.Device.iCloudBackup.Kik;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikManager : IKikManager, IMobileTransaction
    {
        private iCloudDevice device;
        private KikThreadList threads;

        private iOSKikAccount account;

        /// <summary>
        /// Highest thread and message ids seen. The record-taking constructors of KikThread and
        /// KikMsgItem raise them, and the list Add methods increment them to give new items their
        /// ids. For example, with maxMsgId at 41 the next added message gets 42.
        /// </summary>
        internal int maxThreadId = 0;
        internal int maxMsgId = 0;
        /// <summary>
        /// Set while ClearWorker runs a clear, and reset in OnClearAll whether or not the clear
        /// succeeded.
        /// </summary>
        internal bool isClearing = false;

        public KikManager(iCloudDevice device)
        {
            this.device = device;
            threads = new KikThreadList(this);
            account = new iOSKikAccount();

            transaction = new Transaction();
            // Because of this subscription, every commit of this transaction passes through
            // OnCommiting.
            transaction.Commiting += new AsyncTaskWorkCallback(OnCommiting);
        }

        #region IDisposable
        /// <summary>
        /// The finalizer passes false, so only an explicit Dispose() rolls back the transaction.
        /// </summary>
        ~KikManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed resource.
                transaction.Rollback();
            }
        }
        #endregion

        #region Transaction

        private Transaction transaction = null;

        public bool InTransaction
        {
            get { return transaction.InTransaction; }
        }

        public int BatchCount
        {
            // Returns -1, the same batch count that the Commit overloads here pass when none is
            // given.
            get { return -1; }
        }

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
            return this.Commit(-1, null, null);
        }
       
        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {
           return transaction.Commit(-1, callback, userState);
        }
        
        public IAsyncTask Commit(int batchCount, SyncCompletedHandler callback, object userState)
        {
            return transaction.Commit(batchCount, callback, userState);
        }
        
        /// <summary>
        /// AddTask and AddTaskDelayCommit both forward to the transaction. The list and item save
        /// paths in this code use the delayed-commit variant.
        /// </summary>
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
        /// When the transaction has no tasks to commit, this returns true at once and leaves the
        /// statistics alone. Otherwise DoCommit runs first.
        /// </summary>
        private bool OnCommiting(AsyncTask task, object userState)
        {
            if (transaction.CommitingTaskCount <= 0)
                return true;
            return DoCommit(task, null);
        }

        private bool DoCommit(AsyncTask task, object userState)
        {
            // Update the smsThreads' statistics info.
            threads.MarkStatDirtied();

            bool isSuccess = true;

            return isSuccess;
        }
        #endregion

        /************************************************/

        #region Clear
        public IAsyncTask ClearAll(bool needLoad, SyncCompletedHandler completed, object userState)
        {
            // The load task is added ahead of the clear worker, and only when needLoad is set and
            // the threads are not already Loaded.
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);
            // Add load task first.
            if (needLoad && threads.SyncState != SyncState.Loaded)
                task.Add(threads.GetLoadTask(null, null));
            // append clear task.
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
            // With the threads loaded and empty there is nothing to clear, so the worker succeeds
            // without opening a transaction.
            if (threads.SyncState == SyncState.Loaded && threads.Count == 0)
                return true;

            this.isClearing = true;
            // The transaction is begun before the list is cleared and the ClearAllKikTask is
            // queued, so all of it is committed together. The worker then blocks on that commit
            // and returns its outcome.
            this.BeginTransaction();
            threads.Clear();

            transaction.AddTask(new ClearAllKikTask(this, null, null));

            return task.WaitTaskDone(Commit(new SyncCompletedHandler(OnClearAll), null));
        }

        /// <summary>
        /// Runs after the clear commit. On success the list's changes are accepted, its version is
        /// raised, and it is set to Loaded so the now-empty list counts as loaded. On failure it
        /// becomes Unloaded, so a later PrepareSave or ClearAll loads it again.
        /// </summary>
        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            threads.MarkStatDirtied();
            isClearing = false;
            if (e.Result == SyncResult.Succeeded)
            {
                threads.AcceptChanges();
                threads.IncVersion();

                // for not clear statitstic item.
                threads.SyncState = SyncState.Loaded;
            }
            else
            {
                threads.SyncState = SyncState.Unloaded;
            }
        }

        #endregion

        /************************************************/

        #region IMobileResManager Member

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Add and Modify need the threads loaded. An already loaded list yields a
            // DummyAsyncTask built with true; otherwise a load is started. Clear runs ClearAll
            // with loading, and any other purpose throws ArgumentOutOfRangeException.
            switch (purpose)
            {
                case PurposeOfPrepareSave.Add:
                case PurposeOfPrepareSave.Modify:
                    if (threads.SyncState == SyncState.Loaded)
                        return new DummyAsyncTask(true, completed, userState);
                    else
                        return threads.Load(completed, userState);

                case PurposeOfPrepareSave.Clear:
                    return ClearAll(true, completed, userState);

                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }
        #endregion

        public iCloudDevice Device
        {
            get { return device; }
        }

        #region ISmsManager Members
        IKikAccount IKikManager.Account
        {
            get { return account; }
        }
        
        public iOSKikAccount Account
        {
            get { return account; }
        }
        #endregion

        #region IKikManager Members
        IMsgThreadList IMsgResManager.Threads
        {
            get { return this.threads; }
        }

        public KikThreadList Threads
        {
            get { return this.threads; }
        }

        public int MsgCount
        {
            get
            {
                // Uses the cached statistics count while it is not dirty. Once dirty, it sums the
                // message counts of the loaded threads: threads holding 3 and 5 messages give 8.
                // If the threads are not loaded, the result is 0.
                if (!threads.StatItem.IsDirtied)
                    return threads.StatItem.Count;

                int count = 0;
                if (threads.SyncState == SyncState.Loaded)
                {
                    foreach (KikThread thread in threads)
                    {
                        count += thread.Items.Count;
                    }
                }
                return count;
            }
        }

        #endregion

    }
}
