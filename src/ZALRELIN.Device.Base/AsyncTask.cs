using System;
using System.Collections.Generic;
using System.Threading;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public delegate bool AsyncTaskWorkCallback(AsyncTask task, object userState);

    public delegate bool AsyncTaskFunc(AsyncTask task);

    public delegate bool AsyncTaskFunc<T1, T2>(AsyncTask task, T1 arg1, T2 arg2);

    public enum TaskStep
    {
        None,
        DataLoad,
        DataLoadEx,
        DataSave
    }

    /// <summary>
    /// A started task: its result once it is done.
    /// </summary>
    public interface IAsyncTask
    {
        bool IsCompleted { get; }
        bool IsSuccess { get; }
        int ErrorCode { get; }
        string ErrorText { get; }
        int Percent { get; }
        bool WaitTaskDone();
    }

    /// <summary>
    /// A unit of work. Start runs OnWork on a worker thread (or in the caller's thread with
    /// ExpectTaskState.Synchronize), reports steps and progress, and calls the completion handler once.
    /// </summary>
    public class AsyncTask : IAsyncTask, IAsyncTaskExecution
    {
        private readonly AsyncTaskWorkCallback work;
        private readonly object workState;
        private SyncCompletedHandler completed;
        private object userState;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private bool isCompleted;
        private bool isSuccess;
        private int started;
        private double doneWeight;
        private int stepCount = 1;
        private int step;
        private volatile bool cancelled;
        private readonly ManualResetEvent fired = new ManualResetEvent(false);
        private bool firedSuccess;
        private DateTime startTime = DateTime.Now;
        private DateTime parentTaskStartTime = DateTime.Now;

        public AsyncTask()
        {
        }

        public AsyncTask(SyncCompletedHandler completed, object userState)
        {
            this.completed = completed;
            this.userState = userState;
        }

        public AsyncTask(AsyncTaskWorkCallback work, object workState)
        {
            this.work = work;
            this.workState = workState;
        }

        public AsyncTask(AsyncTaskWorkCallback work, object workState, SyncCompletedHandler completed, object userState)
            : this(completed, userState)
        {
            this.work = work;
            this.workState = workState;
        }

        public static AsyncTask NewTask(string name, AsyncTaskWorkCallback work, object workState, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(work, workState, completed, userState);
        }

        public static AsyncTask NewTask(string name, AsyncTaskFunc func, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(delegate(AsyncTask task, object state) { return func(task); }, null, completed, userState);
        }

        public static AsyncTask NewTask<T1, T2>(string name, AsyncTaskFunc<T1, T2> func, T1 arg1, T2 arg2, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(delegate(AsyncTask task, object state) { return func(task, arg1, arg2); }, null, completed, userState);
        }

        public event ProgressEventHandler ProgressChanged;

        public event EventHandler<AsyncTaskStepEventArgs> StepChanged;

        /// <summary>
        /// When the task (or the task that runs it) started.
        /// </summary>
        public DateTime ParentTaskStartTime
        {
            get { return parentTaskStartTime; }
        }

        public bool IsCancelled
        {
            get { return cancelled; }
        }

        public virtual void Cancel()
        {
            cancelled = true;
        }

        protected void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Waits until FireCompleted was called and returns its result.
        /// </summary>
        protected bool WaitDone()
        {
            fired.WaitOne();
            return firedSuccess;
        }

        public void OnStepChanged(AsyncTaskStepEventArgs e)
        {
            EventHandler<AsyncTaskStepEventArgs> handler = StepChanged;
            if (handler != null)
                handler(this, e);
        }

        public object UserState
        {
            get { return userState; }
        }

        public int ErrorCode { get; set; }

        public string ErrorText { get; set; }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        public bool IsSuccess
        {
            get { return isSuccess; }
            protected set { isSuccess = value; }
        }

        public int Percent
        {
            get { return (int)(Math.Min(1.0, doneWeight) * 100); }
        }

        public int StepCount
        {
            get { return stepCount; }
            set { stepCount = value < 1 ? 1 : value; }
        }

        /// <summary>
        /// The share of the work that is not yet done (1 at the start).
        /// </summary>
        public double RemainWeight
        {
            get { return Math.Max(0.0, 1.0 - doneWeight); }
        }

        protected virtual bool OnWork(object workUserState)
        {
            return work == null || work(this, workUserState);
        }

        public IAsyncTask Start()
        {
            return Start(ExpectTaskState.Idle);
        }

        public IAsyncTask Start(ExpectTaskState state)
        {
            if (Interlocked.Exchange(ref started, 1) == 1)
                return this;
            startTime = DateTime.Now;
            if (state == ExpectTaskState.Synchronize)
                Run();
            else
                ThreadPool.QueueUserWorkItem(delegate { Run(); });
            return this;
        }

        private void Run()
        {
            bool result = false;
            try
            {
                result = OnWork(workState);
            }
            catch (Exception ex)
            {
                ZALRELIN.Common.Loger.Error(ex.ToString());
                if (ErrorCode == 0)
                    ErrorCode = -1;
                ErrorText = ex.Message;
                result = false;
            }
            isSuccess = result;
            if (result)
                OnProgressIncrementWeight(RemainWeight);
            isCompleted = true;
            done.Set();
            SyncCompletedHandler handler = completed;
            completed = null;
            if (handler != null)
                handler(this, GetCompletedEventArgs());
        }

        public SyncCompletedEventArgs GetCompletedEventArgs()
        {
            return GetCompletedEventArgs(isSuccess);
        }

        public SyncCompletedEventArgs GetCompletedEventArgs(bool success)
        {
            return new SyncCompletedEventArgs(userState, success ? SyncResult.Completed : SyncResult.Failed, ErrorCode, ErrorText);
        }

        /// <summary>
        /// Calls the completion handler now, before the work ends; it is not called again.
        /// </summary>
        protected void FireCompleted(bool success)
        {
            firedSuccess = success;
            fired.Set();
            SyncCompletedHandler handler = completed;
            completed = null;
            if (handler != null)
                handler(this, GetCompletedEventArgs(success));
        }

        public bool WaitTaskDone()
        {
            done.WaitOne();
            return isSuccess;
        }

        /// <summary>
        /// Waits in this task for another task to end and returns its result.
        /// </summary>
        public bool WaitTaskDone(IAsyncTask task)
        {
            return task != null && task.WaitTaskDone();
        }

        /// <summary>
        /// Runs a sub-task in this task's thread; its result is this step's result.
        /// </summary>
        public bool ExecuteTask(AsyncTask task)
        {
            return ExecuteTask(task, 0.0);
        }

        public bool ExecuteTask(AsyncTask task, double weight)
        {
            if (task == null)
                return false;
            task.parentTaskStartTime = startTime;
            task.StepChanged += delegate(object sender, AsyncTaskStepEventArgs e) { OnStepChanged(e); };
            task.Start(ExpectTaskState.Synchronize);
            if (!task.IsSuccess && task.ErrorCode != 0)
            {
                ErrorCode = task.ErrorCode;
                ErrorText = task.ErrorText;
            }
            OnStepChanged(weight);
            return task.IsSuccess;
        }

        public bool ExecuteTask(AsyncTask task, object state, TaskStep step, double weight)
        {
            return ExecuteTask(task, weight);
        }

        public void IncStep()
        {
            if (step < stepCount)
            {
                step++;
                OnStepChanged(RemainWeight / (stepCount - step + 1));
            }
        }

        /// <summary>
        /// Reports the progress inside the current step.
        /// </summary>
        protected void ReportStepProgress(long percent)
        {
            OnProgress((int)Math.Min(100, Math.Max(Percent, percent)));
        }

        public void OnStepChanged(double weight)
        {
            OnProgressIncrementWeight(weight);
        }

        public void OnProgressIncrementWeight(double weight)
        {
            if (weight <= 0)
                return;
            doneWeight = Math.Min(1.0, doneWeight + weight);
            OnProgress(Percent);
        }

        public void OnProgress(int percent)
        {
            ProgressEventHandler handler = ProgressChanged;
            if (handler != null)
                handler(this, new ProgressEventArgs(percent, null));
        }

        public void OnProgress(long done, long total, int percent, object state)
        {
            ProgressEventHandler handler = ProgressChanged;
            if (handler != null)
                handler(this, new ProgressEventArgs(percent, state));
        }
    }

    public enum TaskCompletedStatus
    {
        None,
        Success,
        Failed,
        Cancelled
    }

    /// <summary>
    /// A step of a task that its owner may answer (Handled, UserValue).
    /// </summary>
    public class AsyncTaskStepEventArgs : EventArgs
    {
        public AsyncTaskStepEventArgs(object sender, AsyncTask task, string stepState, object stepValue, string stepText)
            : this(sender, task, stepState, stepValue, stepText, TaskCompletedStatus.None)
        {
        }

        public AsyncTaskStepEventArgs(object sender, AsyncTask task, string stepState, object stepValue, string stepText, TaskCompletedStatus status)
        {
            Sender = sender;
            Task = task;
            StepState = stepState;
            StepValue = stepValue;
            StepText = stepText;
            Status = status;
        }

        public object Sender { get; private set; }
        public AsyncTask Task { get; private set; }
        public string StepState { get; private set; }
        public object StepValue { get; private set; }
        public string StepText { get; private set; }
        public TaskCompletedStatus Status { get; private set; }
        public bool Handled { get; set; }
        public object UserValue { get; set; }
    }

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int percent, object state)
        {
            Percent = percent;
            State = state;
        }

        public int Percent { get; private set; }

        public object State { get; private set; }
    }

    /// <summary>
    /// Runs its parts in order; fails when one fails.
    /// </summary>
    public class MultiAsyncTask : AsyncTask
    {
        private readonly List<AsyncTask> tasks = new List<AsyncTask>();

        public MultiAsyncTask(SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
        }

        public void Add(IAsyncTask task)
        {
            AsyncTask asyncTask = task as AsyncTask;
            if (asyncTask != null)
                tasks.Add(asyncTask);
        }

        public int Count
        {
            get { return tasks.Count; }
        }

        protected override bool OnWork(object workUserState)
        {
            foreach (AsyncTask task in tasks)
            {
                if (!ExecuteTask(task, RemainWeight / tasks.Count))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A task whose result is known at once.
    /// </summary>
    public class DummyAsyncTask : AsyncTask
    {
        private readonly bool result;

        public DummyAsyncTask(bool result, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.result = result;
            Start(ExpectTaskState.Synchronize);
        }

        public DummyAsyncTask(bool result, SyncItemCompletedHandler itemCompleted, object userState)
            : this(result, (SyncCompletedHandler)null, userState)
        {
            if (itemCompleted != null)
                itemCompleted(this, new SyncItemCompletedEventArgs(userState, null, result ? SyncResult.Completed : SyncResult.Failed, 0, null, SyncItemAction.None));
        }

        protected override bool OnWork(object workUserState)
        {
            return result;
        }
    }
}
