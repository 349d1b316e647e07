using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public interface IMobileTransaction
    {
    }

    public interface ITransactionAsyncTask
    {
        bool WithCount { get; }
    }

    /// <summary>
    /// A task that saves one data item and reports it to the item callback.
    /// </summary>
    public class SyncItemAsyncTask : AsyncTask
    {
        private readonly SyncItemCompletedHandler itemCompleted;
        private readonly IDataItem dataItem;
        private readonly SyncItemAction action;

        public SyncItemAsyncTask(AsyncTaskWorkCallback work, object workState, SyncCompletedHandler completed, object userState, SyncItemCompletedHandler itemCompleted, IDataItem dataItem)
            : base(work, workState, completed, userState)
        {
            this.itemCompleted = itemCompleted;
            this.dataItem = dataItem;
            if (dataItem != null)
            {
                switch (dataItem.ItemState)
                {
                    case DataItemState.Add:
                        action = SyncItemAction.Insert;
                        break;
                    case DataItemState.Deleted:
                        action = SyncItemAction.Delete;
                        break;
                    default:
                        action = SyncItemAction.Modify;
                        break;
                }
            }
        }

        public IDataItem DataItem
        {
            get { return dataItem; }
        }

        public SyncItemAction Action
        {
            get { return action; }
        }

        protected override bool OnWork(object workUserState)
        {
            bool result = base.OnWork(workUserState) || IsSuccess;
            if (itemCompleted != null)
                itemCompleted(this, new SyncItemCompletedEventArgs(UserState, dataItem, result ? SyncResult.Completed : SyncResult.Failed, ErrorCode, ErrorText, action));
            return result;
        }
    }

    /// <summary>
    /// Collects the tasks of a change and runs them on Commit, then raises Commiting.
    /// </summary>
    public class Transaction
    {
        private readonly List<AsyncTask> tasks = new List<AsyncTask>();
        private bool inTransaction;
        private int commitingTaskCount;
        private AsyncTask lastCommit;

        public event AsyncTaskWorkCallback Commiting;

        public bool InTransaction
        {
            get { return inTransaction; }
        }

        public int CommitingTaskCount
        {
            get { return commitingTaskCount; }
        }

        public void Begin()
        {
            inTransaction = true;
        }

        public void Rollback()
        {
            lock (tasks)
                tasks.Clear();
            inTransaction = false;
        }

        public void AddTask(AsyncTask task)
        {
            if (task == null)
                return;
            lock (tasks)
                tasks.Add(task);
        }

        public void AddTaskDelayCommit(AsyncTask task)
        {
            AddTask(task);
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler completed, object userState)
        {
            AsyncTask[] pending;
            lock (tasks)
            {
                pending = tasks.ToArray();
                tasks.Clear();
            }
            inTransaction = false;
            lastCommit = new AsyncTask(delegate(AsyncTask task, object state)
            {
                commitingTaskCount = pending.Length;
                bool result = true;
                foreach (AsyncTask t in pending)
                    result &= task.ExecuteTask(t, 1.0 / (pending.Length + 1));
                AsyncTaskWorkCallback handler = Commiting;
                if (handler != null)
                    result &= handler(task, state);
                commitingTaskCount = 0;
                return result;
            }, null, completed, userState);
            return lastCommit.Start();
        }

        public IAsyncTask WaitCommit(SyncCompletedHandler completed, object userState)
        {
            AsyncTask commit = lastCommit;
            return new AsyncTask(delegate(AsyncTask task, object state)
            {
                return commit == null || commit.WaitTaskDone();
            }, null, completed, userState).Start();
        }
    }
}
