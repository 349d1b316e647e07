/*
 * Represents one Kik chat thread: it wraps a chat record, owns the list of its messages and
 * exposes its owning manager. Changes in the message list flow upward: adding, removing or
 * recovering a message marks an unchanged thread as modified, so thread saves pick it up. Saving
 * wraps a SaveKikThreadTask when the thread has changes and queues it on the manager for delayed
 * commit.
 */
using System;
using System.Collections.Generic;
using WUL;
using ZALRELIN.Common;
using ZALRELIN.Device.iCloudBackup.Kik;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikThread : Base.BaseMsgThread<Base.BaseKikChatRecord>, IKikThread
    {
        private KikManager owner;
        private KikMsgItemList items;
        /// <summary>
        /// Sequence number set by KikThreadList.Add from that list's own counter.
        /// </summary>
        internal int autoid = 0;
  
        internal KikThread(KikManager owner)
        {
            this.owner = owner;
            this.items = new KikMsgItemList(this);
            // This subscription lets OnMsgItemChanged carry message additions and removals up to
            // the thread's own state.
            items.ItemChanged += new DataItemChangeEventHandler(OnMsgItemChanged);
        }

        internal KikThread(KikManager owner, Base.BaseKikChatRecord record)
            : base(record)
        {
            this.owner = owner;

            // Raises maxThreadId to the largest loaded id, so the next id handed out by
            // KikThreadList.Add is above every loaded one.
            if (record.id > owner.maxThreadId)
                owner.maxThreadId = record.id;

            this.items = new KikMsgItemList(this);
            items.ItemChanged += new DataItemChangeEventHandler(OnMsgItemChanged);
        }

        private void OnMsgItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Recover:
                    // Only an Unchanged thread is set modified, and threads in other states keep
                    // theirs. Actions other than Add, Remove and Recover are ignored.
                    if (ItemState == DataItemState.Unchanged)
                        SetModified();
                    break;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            // When the thread falls into the Implicative state, its messages are cleared with it.
            if (this.ItemState == DataItemState.Implicative)
                items.Clear();
        }

        #region IKikThread Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);

            Owner.AddTaskDelayCommit(task);
            return task;
        }

        /// <summary>
        /// With no changes, the returned MultiAsyncTask is empty; with changes, it holds one
        /// SaveKikThreadTask.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(null, null);
            if (this.HasChange)
            {
                task.Add(new SaveKikThreadTask(this, completed, userState));
            }

            return task;
        }

        /// <summary>
        /// Compares numbers with PhoneNumberUtils.compare, passing true as its third argument. It
        /// returns true at the first match and false for an empty list.
        /// </summary>
        private static bool ContainsNumber(string value, IEnumerable<string> list)
        {
            foreach (string num in list)
            {
                if (PhoneNumberUtils.compare(value, num, true))
                    return true;
            }

            return false;
        }
        #endregion

        #region SmsThread Members

        public KikManager Owner
        {
            get { return owner; }
        }

        public KikMsgItemList Items
        {
            get { return items; }
        }
        #endregion

        #region IMsgThread Members

        IMsgItemList IMsgThread.Items
        {
            get { return items; }
        }
        #endregion

        #region IKikThread Members

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        #endregion
    }
}
