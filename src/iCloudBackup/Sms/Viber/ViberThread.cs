/*
 * Represents one Viber conversation in an iCloud backup, built around a BaseViberChatRecord and
 * holding its own ViberMsgItemList. Adding, modifying or deleting a message marks a synced thread
 * as modified, and deleting the thread clears its messages. Building a thread from a record raises
 * the manager's maxThreadId, so later new threads get larger ids. Save queues this thread's save
 * work on the manager's transaction, and that work exists only when the thread has changes.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    using ZALRELIN.Device.iCloudBackup.Viber;

    class ViberThread : ZALRELIN.Device.Base.BaseMsgThread<ZALRELIN.Device.Base.BaseViberChatRecord>, IViberThread
    {
        ViberManager owner;
        ViberMsgItemList items;
        /// <summary>
        /// A per-list sequence number set by ViberThreadList.Add; it is separate from Id.
        /// </summary>
        internal int autoid;

        internal ViberThread(ViberManager owner)
        {
            this.owner = owner;
            items = new ViberMsgItemList(this);
            items.ItemChanged += new DataItemChangeEventHandler(OnSmsItemChanged);
        }

        /// <summary>
        /// Raises the shared maxThreadId to this record's id when the id is larger, so
        /// ViberThreadList.Add never reuses a loaded id.
        /// </summary>
        internal ViberThread(ViberManager owner, Base.BaseViberChatRecord record):base(record)
        {
            this.owner = owner;
            if (record.id > owner.maxThreadId)
            {
                owner.maxThreadId = record.id;
            }
            items = new ViberMsgItemList(this);
            items.ItemChanged += new DataItemChangeEventHandler(OnSmsItemChanged);
        }

        private void OnSmsItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Modify:
                case DataItemAction.DeleteItem:
                    // Only a Synced thread is switched to Modified, so a thread already Added or
                    // Deleted keeps its state.
                    if (this.ItemState == DataItemState.Synced)
                    {
                        this.SetModified();
                    }
                    break;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            // A deleted thread drops its messages as well.
            if (this.ItemState == DataItemState.Deleted)
            {
                this.items.Clear();
            }
        }

        #region IRecoveryDataItem Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The task gets only the callback and state; no loading work is given to it.
            AsyncTask task = new AsyncTask(completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IRecoveryItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            // Without changes this returns an empty MultiAsyncTask. The completed callback goes to
            // the inner SaveViberThreadTask, not to the wrapper.
            MultiAsyncTask task = new MultiAsyncTask(null, null);
            if (this.HasChange)
            {
                task.Add(new SaveViberThreadTask(this, completed, userState));
            }
            return task;
        }

        #endregion

        #region IRecoveryViberThread Members

        public ViberManager Owner { get { return owner; } }

        #endregion

        /// <summary>
        /// Returns true at the first list entry that PhoneNumberUtils.compare matches with value;
        /// an empty list gives false.
        /// </summary>
        static bool ContainsNumber(string value, IEnumerable<string> list)
        {
            foreach (string number in list)
            {
                if (PhoneNumberUtils.compare(value, number, true))
                {
                    return true;
                }
            }
            return false;
        }

        public int Id { get { return Record.id; } set { Record.id = value; } }
        public ViberMsgItemList Items { get { return this.items; } }
        IMsgItemList IMsgThread.Items { get { return items; } }
    }
}
