using System;
using System.Threading;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Tasks
{
    public class SyncAsyncResult
    {
        private object asyncState;

        public SyncAsyncResult(object asyncState)
        {
            this.asyncState = asyncState;
        }

        public object AsyncState
        {
            get { return asyncState; }
        }

        public SyncCompletedEventArgs CreateEventArgs(bool success)
        {
            return new SyncCompletedEventArgs(asyncState, success ? SyncResult.Completed : SyncResult.Failed, 0, null);
        }
    }

    /// <summary>
    /// Runs a work on the thread pool, then calls back with its result.
    /// </summary>
    public class SyncCompletedAsyncResult : SyncAsyncResult
    {
        private Func<SyncCompletedAsyncResult, object, bool> work;
        private object workState;
        private SyncCompletedHandler callback;

        public SyncCompletedAsyncResult(Func<SyncCompletedAsyncResult, object, bool> work, object workState, SyncCompletedHandler callback, object asyncState)
            : base(asyncState)
        {
            this.work = work;
            this.workState = workState;
            this.callback = callback;
        }

        public bool Start()
        {
            return ThreadPool.QueueUserWorkItem(delegate
            {
                bool result = work(this, workState);
                if (callback != null)
                {
                    callback(this, CreateEventArgs(result));
                }
            });
        }
    }

    public class SyncItemCompletedAsyncResult : SyncAsyncResult
    {
        public SyncItemCompletedAsyncResult(bool completed, SyncItemCompletedHandler callback, object asyncState)
            : base(asyncState)
        {
        }
    }
}
