/*
 * Models LINE chat data from an iCloud backup as a tree: a LineManager owns a LineThreadList of
 * LineThread conversations, each thread owns a LineMsgItemList of LineMsgItem messages, and each
 * message owns a LineAttachmentList. Edits are not written directly; save paths build AsyncTask
 * objects and queue them on the manager's single Transaction through AddTaskDelayCommit, and each
 * commit with pending tasks marks the thread list's statistics dirty. The manager keeps two
 * counters, maxThreadId and maxMsgId, which loaded records raise and new items increment, so new
 * ids land above every id seen. The second half holds generic file, media and folder base classes
 * that map properties onto their records and store times as UTC while exposing local time.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WUL.Localization;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.RefObj;
using ZALRELIN.Device.Base.LocalDb;
using ZALRELIN.Device.Media;
using ZALRELIN.Device.Base.Utility;
using ZALRELIN.Device.Sms;
using ZALRELIN.IMobileDevice;

namespace ZALRELIN.Device.iCloudBackup
{
    #region Line Manager

    /// <summary>
    /// Delegates every transaction member to one Transaction instance and adds LINE-specific
    /// clearing, save preparation and message counting on top of the shared thread list.
    /// </summary>
    internal class LineManager : ILineManager, IMsgResManager, IMobileTransaction
    {
        private iCloudDevice device;
        /// <summary>
        /// Highest thread id seen so far. LineThread's record constructor raises it and
        /// LineThreadList.Add pre-increments it, so if loaded ids are 3 and 7 the next added thread
        /// gets 8.
        /// </summary>
        internal int maxThreadId;
        /// <summary>
        /// Highest message id seen; raised by LineMsgItem's record constructor and pre-incremented
        /// by both LineMsgItemList.Add overloads, so ids stay unique across all threads of this
        /// manager.
        /// </summary>
        internal int maxMsgId;
        private LineThreadList threads;
        private Transaction transaction;

        public LineManager(iCloudDevice device)
        {
            this.device = device;
            this.threads = new LineThreadList(this);
            this.transaction = new Transaction();
            // Hooking Commiting here is what lets a commit mark the thread statistics dirty, which
            // in turn makes MsgCount recount instead of trusting the cached value.
            this.transaction.Commiting += new AsyncTaskWorkCallback(OnCommiting);
        }

        /// <summary>
        /// Follows the dispose pattern: the finalizer passes false, so the rollback below runs only
        /// on an explicit Dispose, never on the finalizer thread.
        /// </summary>
        ~LineManager()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Rolling back discards tasks that were queued but never committed.
                this.transaction.Rollback();
            }
        }

        #region IMobileTransaction 实现
        public bool InTransaction { get { return this.transaction.InTransaction; } }
        /// <summary>
        /// Reports -1, the same batch count the shorter Commit overloads pass through.
        /// </summary>
        public int BatchCount { get { return -1; } }

        /// <summary>
        /// Always reports success; whatever Begin does is not checked here.
        /// </summary>
        public bool BeginTransaction()
        {
            this.transaction.Begin();
            return true;
        }

        public void Rollback()
        {
            this.transaction.Rollback();
        }

        public IAsyncTask Commit()
        {
            // Commits with batch count -1 and no completion callback.
            return Commit(-1, null, null);
        }

        public IAsyncTask Commit(SyncCompletedHandler callback, object userState)
        {
            return this.transaction.Commit(-1, callback, userState);
        }

        public IAsyncTask Commit(int batchCount, SyncCompletedHandler callback, object userState)
        {
            return this.transaction.Commit(batchCount, callback, userState);
        }

        internal void AddTask(AsyncTask task)
        {
            this.transaction.AddTask(task);
        }

        /// <summary>
        /// Every save path in this file (thread list, thread, message list, message, attachment)
        /// queues through here rather than AddTask.
        /// </summary>
        internal void AddTaskDelayCommit(AsyncTask task)
        {
            transaction.AddTaskDelayCommit(task);
        }

        public IAsyncTask WaitCommit(SyncCompletedHandler callback, object userState)
        {
            return this.transaction.WaitCommit(callback, userState);
        }

        /// <summary>
        /// Always returns true: when no tasks are committing it skips the work, otherwise DoCommit
        /// marks the statistics dirty and also returns true.
        /// </summary>
        private bool OnCommiting(AsyncTask task, object userState)
        {
            return (this.transaction.CommitingTaskCount <= 0) || this.DoCommit(task, null);
        }

        private bool DoCommit(AsyncTask task, object userState)
        {
            this.threads.MarkStatDirtied();
            return true;
        }
        #endregion

        #region IMobileResManager 实现
        /// <summary>
        /// Builds one composite task: when needLoad is set and the threads are not yet
        /// synchronized, a load runs first so the clear sees current contents, then ClearWorker
        /// runs. The composite is started before it is returned.
        /// </summary>
        public IAsyncTask ClearAll(bool needLoad, SyncCompletedHandler completed, object userState)
        {
            MultiAsyncTask composite = new MultiAsyncTask(completed, userState);
            if (needLoad && (this.threads.SyncState != SyncState.Synchronized))
            {
                composite.Add(this.threads.GetLoadTask(null, null));
            }

            composite.Add(new AsyncTask(new AsyncTaskWorkCallback(ClearWorker), null));
            composite.Start();

            return composite;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return this.ClearAll(true, completed, userState);
        }

        /// <summary>
        /// Succeeds immediately when the list is synchronized and already empty. Otherwise it opens
        /// the transaction, empties the local list, queues a device-side clear task, commits, and
        /// blocks this task until the commit finishes; OnClearAll then settles the state.
        /// </summary>
        private bool ClearWorker(AsyncTask task, object userState)
        {
            if ((this.threads.SyncState == SyncState.Synchronized) && (this.threads.Count == 0))
            {
                return true;
            }

            this.BeginTransaction();
            this.threads.Clear();

            // Queued with AddTask directly, unlike the save paths, so it goes into the commit
            // started on the next line.
            this.transaction.AddTask(new Line.ClearAllLineTask(this, null, null));

            return task.WaitTaskDone(this.Commit(new SyncCompletedHandler(this.OnClearAll), null));
        }

        /// <summary>
        /// Statistics are marked dirty in both outcomes. Only success accepts the local changes,
        /// bumps the version and marks the list synchronized; failure sets ExecutionFailed, so a
        /// later PrepareSave for copy or sync will reload.
        /// </summary>
        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            this.threads.MarkStatDirtied();
            if (e.Result == SyncResult.Completed)
            {
                this.threads.AcceptChanges();
                this.threads.IncVersion();
                this.threads.SyncState = SyncState.Synchronized;
            }
            else
            {
                this.threads.SyncState = SyncState.ExecutionFailed;
            }
        }


        /// <summary>
        /// Copy and SyncSave need the thread list loaded: they return an already-finished
        /// successful task when it is synchronized, otherwise a load. Restore clears everything,
        /// loading first if needed. Any other purpose throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Copy:
                case PurposeOfPrepareSave.SyncSave:
                    if (this.threads.SyncState == SyncState.Synchronized)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }

                    return this.threads.Load(completed, userState);

                case PurposeOfPrepareSave.Restore:
                    return this.ClearAll(true, completed, userState);
            }

            throw new ArgumentOutOfRangeException("Purpose");
        }
        #endregion

        public iCloudDevice Device { get { return this.device; } }

        #region IMsgResManager 实现
        IMsgThreadList IMsgResManager.Threads { get { return this.threads; } }
        #endregion

        public LineThreadList Threads { get { return this.threads; } }
        /// <summary>
        /// With dirty statistics, recounts by summing each thread's Items.Count, but only when the
        /// list is synchronized, otherwise it yields 0; for example threads holding 3 and 4
        /// messages give 7. Clean statistics return the cached StatItem.Count.
        /// </summary>
        public int MsgCount
        {
            get
            {
                if (this.threads.StatItem.IsDirtied)
                {
                    int count = 0;
                    if (this.threads.SyncState == SyncState.Synchronized)
                    {
                        foreach (var thread in this.threads)
                        {
                            count += thread.Items.Count;
                        }
                    }
                    return count;
                }

                return this.threads.StatItem.Count;
            }
        }
    }

    #endregion

    #region Line Thread pperation

    /// <summary>
    /// Holds the manager's threads and supplies its load, statistics and save tasks.
    /// </summary>
    internal class LineThreadList : BaseMsgThreadList<LineThread, ILineThread>, ILineThreadList
    {
        private LineManager owner;
        /// <summary>
        /// Per-list counter for LineThread.autoid, independent of the manager's maxThreadId.
        /// </summary>
        private int autoid;

        internal LineThreadList(LineManager owner)
        {
            this.owner = owner;
        }

        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return new Line.LoadLineThreadListTask(this, loadWay, completed, userState);
        }

        public override AsyncTask GetLoadStatTask(SyncCompletedHandler completed, object userState)
        {
            return new Line.LoadLineStatTask(this, false, completed, userState);
        }

        /// <summary>
        /// Sorts threads by TimeComparer first so changed threads are added in time order, one
        /// sub-task per changed thread, and queues the composite on the manager's transaction
        /// before returning it.
        /// </summary>
        public override AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask composite = new MultiAsyncTask(completed, userState);

            this.ListSort(this.TimeComparer);

            foreach (LineThread thread in this.GetChanges())
            {
                composite.Add(thread.GetSaveTask(itemCallback, userState));
            }

            this.owner.AddTaskDelayCommit(composite);

            return composite;
        }

        #region ILineThreadList 实现
        ILineThread ILineThreadList.Find(int id) { return this.Find(id); }

        /// <summary>
        /// Linear scan that returns the first thread with a matching Id, or null when none matches.
        /// </summary>
        public LineThread Find(int id)
        {
            foreach (LineThread thread in this)
            {
                if (thread.Id == id)
                {
                    return thread;
                }
            }

            return null;
        }
        #endregion

        #region IMsgThreadList 实现
        /// <summary>
        /// The numbers are not stored; the thread gets the next autoid and the next manager-wide
        /// id, e.g. with maxThreadId at 8 the thread gets Id 9 and the counter becomes 9.
        /// </summary>
        public IMsgThread Add(string[] numbers, DateTime lastTime)
        {
            LineThread thread = new LineThread(this.owner);
            thread.autoid = ++this.autoid;
            thread.Id = ++this.owner.maxThreadId;
            thread.Time = lastTime;
            this.ListAdd(thread);
            return thread;
        }

        #endregion

        public LineManager Owner { get { return this.owner; } }

        /// <summary>
        /// Advertises read, full and statistics synchronization for the thread list.
        /// </summary>
        public override MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read | MobileSyncMethods.Full | MobileSyncMethods.Stat; } }

        #region IMsgThreadList Support
        IMsgThread IMsgThreadList.Find(string[] numbers) { return base.Find(numbers); }
        bool IMobileList<IMsgThread>.Remove(IMsgThread item) { return base.Remove(item); }
        IMsgThread IMobileList<IMsgThread>.this[int index] { get { return base[index]; } }
        #endregion
    }

    /// <summary>
    /// A conversation backed by a chat record; it marks itself modified when its messages change.
    /// </summary>
    internal class LineThread : BaseMsgThread<BaseLineChatRecord>, ILineThread
    {
        private LineManager owner;
        private LineMsgItemList items;

        internal int autoid;

        #region 内部方法实现
        internal LineThread(LineManager owner)
        {
            this.owner = owner;
            this.items = new LineMsgItemList(this);
            // Message list changes feed back into this thread's own item state through
            // OnSmsItemChanged.
            this.items.ItemChanged += new DataItemChangeEventHandler(this.OnSmsItemChanged);
        }
        internal LineThread(LineManager owner, BaseLineChatRecord record) : base(record)
        {
            this.owner = owner;
            // Raises the manager's counter so threads added later get ids above every loaded one.
            if (record.id > owner.maxThreadId) { owner.maxThreadId = record.id; }
            this.items = new LineMsgItemList(this);
            this.items.ItemChanged += new DataItemChangeEventHandler(this.OnSmsItemChanged);
        }

        /// <summary>
        /// Adding, removing or clearing messages turns an Original thread into Modified; threads
        /// already Added, Modified or Deleted keep their state, and other actions are ignored.
        /// </summary>
        private void OnSmsItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Clear:
                    if (this.ItemState == DataItemState.Original) { this.SetModified(); }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Deleting a thread also clears its messages; the resulting Clear event does not mark it
        /// modified because the state is already Deleted.
        /// </summary>
        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);

            if (this.ItemState == DataItemState.Deleted)
            {
                this.items.Clear();
            }
        }

        /// <summary>
        /// Does no loading of its own: it starts an AsyncTask built only from the callback and user
        /// state and returns it.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();

            return task;
        }


        /// <summary>
        /// Queues this thread's save task on the manager's transaction and returns it.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);

            this.Owner.AddTaskDelayCommit(task);

            return task;
        }

        #region 内部方法实现
        /// <summary>
        /// Always returns a non-null composite; it holds one SaveLineThreadTask when the thread has
        /// changes and is empty otherwise.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MultiAsyncTask composite = new MultiAsyncTask(null, null);
            if (this.HasChange)
            {
                composite.Add(new Line.SaveLineThreadTask(this, completed, userState));
            }
            return composite;
        }
        #endregion

        public LineManager Owner { get { return this.owner; } }

        #region ILineThread 实现
        /// <summary>
        /// UID is stored in the record's mid field.
        /// </summary>
        public string UID { get { return this.Record.mid; } set { this.Record.mid = value; } }
        public int Id { get { return this.Record.id; } set { this.Record.id = value; } }
        public LineMsgItemList Items { get { return this.items; } }

        #endregion

        #region IMsgThread 实现
        IMsgItemList IMsgThread.Items { get { return this.items; } }

        #endregion
    }

    #endregion 

    #region Sms Message Operation

    /// <summary>
    /// Messages of one thread; LoadAllMsg tells which constructor built the list.
    /// </summary>
    internal class LineMsgItemList : BaseMsgItemList<LineMsgItem, ILineMsgItem>, ILineMsgItemList
    {
        private LineManager lineManager;
        private LineThread owner;
        private int autoId;
        private bool isLoadAll;

        #region 接口成员方法实现
        internal LineMsgItemList(LineThread thread)
        {
            this.owner = thread;
            this.lineManager = thread.Owner;
            this.isLoadAll = false;
        }

        /// <summary>
        /// Builds a list not tied to an existing thread: it creates a fresh LineThread for this
        /// manager as owner and sets LoadAllMsg to true.
        /// </summary>
        internal LineMsgItemList(LineManager lineManager)
        {
            this.lineManager = lineManager;
            this.owner = new LineThread(lineManager);
            this.isLoadAll = true;
        }

        #endregion

        /// <summary>
        /// Reports success without reading anything.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        #region ILineMsgItemList 实现
        ILineMsgItem ILineMsgItemList.Find(int id) { return this.Find(id); }

        public LineMsgItem Find(int id)
        {
            foreach (LineMsgItem message in this)
            {
                if (message.Id == id)
                {
                    return message;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// One sub-task per changed message, queued on the manager's transaction before the
        /// composite is returned.
        /// </summary>
        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask composite = new MultiAsyncTask(allCompleted, userState);

            foreach (LineMsgItem item in this.GetChanges())
            {
                composite.Add(item.GetSaveTask(itemCallback, userState));
            }

            this.lineManager.AddTaskDelayCommit(composite);

            return composite;
        }

        #region ISmsMessageList 实现
        /// <summary>
        /// Builds the message from sender and text, then replaces the constructor's current time
        /// with modifytime before assigning ids and adding it.
        /// </summary>
        public LineMsgItem Add(string chatid, DateTime modifytime, string msg, int type, string sender)
        {
            LineMsgItem item = new LineMsgItem(this.owner, sender, msg);
            item.Record.time = modifytime;
            item.autoid = ++this.autoId;
            // Uses the manager-wide counter, e.g. maxMsgId 41 gives this message Id 42.
            item.Id = ++this.lineManager.maxMsgId;
            this.Add(item);

            return item;
        }
        #endregion

        public override MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read | MobileSyncMethods.Full | MobileSyncMethods.Stat; } }
        public override MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Add | MobileSyncSupports.Change; } }

        public LineThread Owner { get { return this.owner; } }
        public bool LoadAllMsg { get { return this.isLoadAll; } }

        #region IMobileList Support
        bool IMobileList<IMsgItem>.Remove(IMsgItem item) { return base.Remove(item); }
        IMsgItem IMobileList<IMsgItem>.this[int index] { get { return base[index]; } }
        #endregion

        /// <summary>
        /// Unlike the other Add, this keeps the constructor's DateTime.Now as the message time.
        /// </summary>
        public IMsgItem Add(string number, string body)
        {
            LineMsgItem newItem = new LineMsgItem(owner, number, body);
            newItem.autoid = ++autoId;
            newItem.Id = ++lineManager.maxMsgId;
            this.Add(newItem);

            return newItem;
        }
    }

    /// <summary>
    /// A message backed by a message record, with its own attachment list.
    /// </summary>
    internal class LineMsgItem : BaseMsgItem<BaseLineMessageRecord>, ILineMsgItem
    {
        private LineThread thread;
        private LineAttachmentList attachments;

        internal int autoid;

        #region 接口实现成员方法
        internal LineMsgItem(LineThread thread)
        {
            this.thread = thread;
            this.attachments = new LineAttachmentList(this);
            // A new message starts with a random record id from a Random seeded by a new Guid's
            // hash; both list Add overloads then overwrite it with the counter value.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }
        internal LineMsgItem(LineThread thread, BaseLineMessageRecord record)
            : base(record)
        {
            this.thread = thread;
            this.attachments = new LineAttachmentList(this);
            // Raises the manager's counter so messages added later get ids above every loaded one.
            if (record.id > thread.Owner.maxMsgId) { thread.Owner.maxMsgId = record.id; }
        }
        internal LineMsgItem(LineThread thread, string sender, string content)
            : this(thread)
        {
            this.Record.number = sender;
            this.Record.text = content;
            // New messages are stamped with local current time.
            this.Record.time = System.DateTime.Now;
        }
        #endregion

        /// <summary>
        /// Queues this message's save task on the manager's transaction, reached through its
        /// thread.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);

            this.thread.Owner.AddTaskDelayCommit(task);

            return task;
        }

        #region 内部方法实现
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return new MultiAsyncTask(null, null);
        }

        #endregion


        public LineThread Thread { get { return this.thread; } }
        #region ILineMsgItem 实现
        public int Id { get { return this.Record.id; } set { this.Record.id = value; } }
        #endregion

        #region IMsgItem 实现
        /// <summary>
        /// Without a thread, ThreadUID is an empty string and ThreadId is 0.
        /// </summary>
        public string ThreadUID { get { if (this.thread != null) { return this.thread.UID; } return String.Empty; } }
        public int ThreadId { get { if (this.thread != null) { return this.thread.Id; } return 0; } }
        IAttachmentList IMsgItem.Attachments { get { return this.attachments; } }

        #endregion

        public LineAttachmentList Attachments { get { return attachments; } }

        /// <summary>
        /// The explicit IMsgItem2 members forward to the base class values.
        /// </summary>
        MsgType IMsgItem2.MsgType { get { return base.MsgType; } }
        MsgNoticeType IMsgItem2.NoticeType { get { return base.NoticeType; } }
        string IMsgItem2.ToNumber { get { return base.ToNumber; } }
        string IMsgItem2.ToName { get { return base.ToName; } }
    }

    #endregion

    #region LineAttachment Operation

    /// <summary>
    /// Attachment of one message, backed by an attachment record.
    /// </summary>
    internal class LineAttachment : BaseLocalAttachment<BaseLineAttachmentRecord>, ILineAttachment
    {
        private LineMsgItem owner;

        public LineAttachment(LineMsgItem owner)
        {
            this.owner = owner;
        }

        public LineAttachment(LineMsgItem owner, string title, string fileName, string mimeType, MediaType mediaType)
        {
            this.owner = owner;
            // The record fills itself from title, file name, MIME type and media type.
            this.Record.From(title, fileName, mimeType, mediaType);
        }

        public LineAttachment(LineMsgItem owner, BaseLineAttachmentRecord newRecord)
            : base(newRecord)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Reaches the manager through message, thread and manager to queue on the shared
        /// transaction.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);

            owner.Thread.Owner.AddTaskDelayCommit(task);

            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
           return null;
        }

        public LineMsgItem Owner { get { return this.owner; } }

        #region IAttachment
        public string AttachmentId { get { return this.Record.attachmentId; } }
        #endregion

        #region ILineAttachment 实现
        public int Id { get { return this.Record.id; } set { this.Record.id = value; } }
        #endregion

        #region IObjectIdKeyDataItem 实现
        /// <summary>
        /// Boxes the record id for the object-keyed interface.
        /// </summary>
        object IObjectIdKeyDataItem.Id { get { return this.Record.id; } }

        #endregion
    }

    /// <summary>
    /// Attachments of one message; new attachments are created with the list's message as owner.
    /// </summary>
    internal class LineAttachmentList : BaseAttachmentList<LineAttachment, ILineAttachment>, IAttachmentList
    {
        private LineMsgItem owner;

        public LineAttachmentList(LineMsgItem owner)
        {
            this.owner = owner;
        }

        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            LineAttachment attach = new LineAttachment(this.owner, title, fileName, mimeType, mediaType);
            this.Add(attach);

            return attach;
        }

        public LineMsgItem Owner { get { return this.owner; } }

        #region IAttachmentList Support
        IAttachment IAttachmentList.Find(object id) { return base.Find(id); }
        bool IMobileList<IAttachment>.Remove(IAttachment item) { return base.Remove(item); }
        IAttachment IMobileList<IAttachment>.this[int index] { get { return base[index]; } }
        #endregion
    }

    #endregion

    #region Media and Folder, Type

    internal abstract class FileMedia<T> : DeviceObject<T>, IMobileAssignable
        where T : FileMediaRecord, new()
    {
        #region 构造函数
        public FileMedia()
        {
            // Every file media object starts as coming from the device, not synchronizable, stored
            // on MediaDiskpartFs.
            this.Record.Attributes = MediaAttributes.FromDevice | MediaAttributes.NotSynchronizable;
            this.Record.StoreMedium = StoreMedium.MediaDiskpartFs;
        }

        /// <summary>
        /// Splits the path, e.g. "/a/b/clip.mp4" gives Title "clip", FileName "clip.mp4", Extension
        /// "mp4" with leading dots trimmed, and Path the full string. A null or empty path leaves
        /// those fields unset, but both times are still set to the same UTC instant.
        /// </summary>
        public FileMedia(string fullName)
            : this()
        {
            if (!String.IsNullOrEmpty(fullName))
            {
                this.Record.Title = System.IO.Path.GetFileNameWithoutExtension(fullName);
                this.Record.FileName = System.IO.Path.GetFileName(fullName);
                this.Record.Extension = System.IO.Path.GetExtension(fullName).TrimStart(new char[] { '.' });

                this.Record.Path = fullName;
            }

            this.Record.AddedTime = DateTimeUtility.LocalToUtc(DateTime.Now);
            this.Record.ModifiedTime = this.Record.AddedTime;
        }
        #endregion

        /// <summary>
        /// Copies size, media type and extension from any IFileMedia; its times are converted from
        /// local to UTC and copied only when not DateTime.MinValue. Other sources leave the record
        /// untouched.
        /// </summary>
        public virtual void Assign(object source)
        {
            IFileMedia media = (source as IFileMedia);
            if (media != null)
            {
                this.Record.Size = media.Size;
                this.Record.MediaType = media.MediaType;
                this.Record.Extension = media.Extension;

                if (media.AddedTime != DateTime.MinValue)
                {
                    this.Record.AddedTime = DateTimeUtility.LocalToUtc(media.AddedTime);
                }

                if (media.ModifiedTime != DateTime.MinValue)
                {
                    this.Record.ModifiedTime = DateTimeUtility.LocalToUtc(media.ModifiedTime);
                }
            }
        }

        /// <summary>
        /// Opening is delegated to FileMediaHelper over the record's path.
        /// </summary>
        public System.IO.Stream Open(FileStreamAccess mode, System.IO.FileOptions options)
        {
            return new FileMediaHelper(this.Path).Open(mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return IFileProviderHelper.CopyToAsync(
                new FileProvider(this.Path), storage, 524288, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Writes the stored thumbnail bytes synchronously into a stream from storage and returns
        /// an already-finished task; null or empty thumbnail data creates no stream and reports
        /// false.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            byte[] thumbData = this.Record.Thumbnail;
            bool retVal = (thumbData != null) && (thumbData.Length > 0);
            if (retVal)
            {
                using (Stream stream = storage.Create(FileOptions.SequentialScan))
                {
                    stream.Write(thumbData, 0, thumbData.Length);
                }
            }

            return new DummyAsyncTask(retVal, completed, userState);
        }

        /// <summary>
        /// The source length is cast to int and zero reports false without touching Thumbnail. Read
        /// may return fewer bytes than asked, so it loops until len bytes arrive or the stream
        /// ends: for len 1000, reads of 600 then 400 give true, while an end after 600 gives false
        /// with the new array only partly filled.
        /// </summary>
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            int len = (int)source.Length;
            Boolean retVal = (len > 0);
            if (retVal)
            {
                using (Stream stream = source.OpenRead(FileOptions.SequentialScan))
                {
                    this.Record.Thumbnail = new byte[len];
                    int nRead = 0;
                    int n;
                    while ((nRead < len) && ((n = stream.Read(this.Record.Thumbnail, nRead, len - nRead)) > 0))
                    {
                        nRead += n;
                    }
                    retVal = (nRead == len);
                }
            }

            return new DummyAsyncTask(retVal, completed, userState);
        }

        public abstract FileManager FileManager { get; }

        #region IFileMedia - IBaseMedia - IRenamableTitledObject - ITitledObject
        public MediaType MediaType { get { return this.Record.MediaType; } set { this.Record.MediaType = value; } }
        public string Title { get { return this.Record.Title; } set { this.Record.Title = value; } }
        public string FileName { get { return this.Record.FileName; } set { this.Record.FileName = value; } }
        public string Path { get { return this.Record.Path; } }
        public string Extension { get { return this.Record.Extension; } set { this.Record.Extension = value; } }
        public string MimeType { get { return this.Record.MimeType; } set { this.Record.MimeType = value; } }
        public StoreMedium StoreMedium { get { return this.Record.StoreMedium; } set { this.Record.StoreMedium = value; } }
        public MediaAttributes Attributes { get { return this.Record.Attributes; } }
        /// <summary>
        /// Both times are kept in UTC in the record and converted to local time on read and back on
        /// write.
        /// </summary>
        public DateTime AddedTime { get { return DateTimeUtility.UtcToLocal(this.Record.AddedTime); } set { this.Record.AddedTime = DateTimeUtility.LocalToUtc(value); } }
        public DateTime ModifiedTime { get { return DateTimeUtility.UtcToLocal(this.Record.ModifiedTime); } set { this.Record.ModifiedTime = DateTimeUtility.LocalToUtc(value); } }
        public long Size { get { return this.Record.Size; } }

        #endregion
    }

    /// <summary>
    /// Adds a media category on top of file media.
    /// </summary>
    internal abstract class Media<T> : FileMedia<T>
        where T : MediaRecord, new()
    {
        #region 构造函数
        public Media() { }
        public Media(string fullName) : base(fullName) { }

        #endregion

        /// <summary>
        /// Runs the file-level copy first, then the category when the source is an IMedia.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IMedia media = (source as IMedia);
            if (media != null)
            {
                this.Record.Category = media.Category;
            }
        }

        #region IMediaInfo
        public MediaCategoryType Category
        {
            get { return this.Record.Category; }
        }

        #endregion
    }

    /// <summary>
    /// Adds duration and tag fields for playable media; the category is set from the constructor.
    /// </summary>
    internal abstract class PlayableMedia<T> : Media<T>
        where T : PlayableMediaRecord, new()
    {
        #region 构造函数
        public PlayableMedia() { }

        public PlayableMedia(string fullName, MediaCategoryType category)
            : base(fullName)
        {
            this.Record.Category = category;
        }

        #endregion

        /// <summary>
        /// Copies duration, artist, album, genre and year after the media-level copy when the
        /// source is an IPlayableMedia.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IPlayableMedia pm = (source as IPlayableMedia);
            if (pm != null)
            {
                this.Record.Duration = pm.Duration;
                this.Record.Artist = pm.Artist;
                this.Record.Album = pm.Album;
                this.Record.Genre = pm.Genre;
                this.Record.Year = pm.Year;
            }
        }

        /// <summary>
        /// The setter unboxes to long, so the value must be a boxed long; a boxed int throws
        /// InvalidCastException.
        /// </summary>
        public object Id
        {
            get
            {
                return this.Record.Id;
            }
            set
            {
                this.Record.Id = (long)value;
            }
        }
        public double Duration { get { return this.Record.Duration; } set { this.Record.Duration = value; } }
        public string Artist { get { return this.Record.Artist; } set { this.Record.Artist = value; } }
        public string Album { get { return this.Record.Album; } set { this.Record.Album = value; } }
        public string Genre { get { return this.Record.Genre; } set { this.Record.Genre = value; } }
        public int Year { get { return this.Record.Year; } set { this.Record.Year = value; } }
    }

    #endregion

    #region Folder Operation
    /// <summary>
    /// Folder data item whose records default to coming from the device, not synchronizable, in the
    /// Media category.
    /// </summary>
    internal abstract class BaseFolder<T> : DataItem<T>
        where T : BaseFolderRecord, new()
    {
        #region 构造函数
        public BaseFolder()
        {
            this.Record.Attributes = MediaAttributes.FromDevice | MediaAttributes.NotSynchronizable;
            this.Record.Category = MediaFolderCategory.Media;
        }

        public BaseFolder(string name, MediaFolderCategory category)
            : this()
        {
            this.Record.Title = name;
            this.Record.Category = category;
        }
        #endregion

        /// <summary>
        /// Runs OnSaveWork on a task started at once. When the task completes successfully the
        /// folder accepts its changes, and in every outcome the optional callback gets the result
        /// as item-level event args naming this folder with SyncItemAction.None.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            SyncCompletedHandler cb = delegate(object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == SyncResult.Completed) { this.AcceptChanges(); }
                if (callback != null)
                {
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.None));
                }
            };

            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(OnSaveWork), null, cb, userState);
            task.Start();

            return task;
        }

        protected abstract FileManager FileManager { get; }

        /// <summary>
        /// The base work reports failure, so Save fails unless a subclass overrides this.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState) { return false; }

        #region IPersistentFolder 实现
        public string Title { get { return this.Record.Title; } set { this.Record.Title = value; } }
        public MediaFolderCategory Category { get { return this.Record.Category; } }
        public MediaAttributes Attributes { get { return this.Record.Attributes; } }

        #endregion
    }
    #endregion
}
