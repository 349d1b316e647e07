/*
 * Represents one Kik message within a thread, wrapping a message record and owning the message's
 * attachment list. One constructor builds a fresh message with a random id. Another builds it from
 * a stored record and raises the manager's highest message id. A third adds the sender, text and
 * current time to a fresh message. Saving queues the item's task on the manager reached through
 * its thread.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikMsgItem : Base.BaseMsgItem<Base.BaseKikMessageRecord>, IKikMsgItem
    {
        private KikThread thread = null;
        private KikAttachmentList attachments = null;
        /// <summary>
        /// Sequence number set by KikMsgItemList.Add from that list's own counter; it is separate
        /// from the record id.
        /// </summary>
        internal int autoid = 0;

        internal KikMsgItem(KikThread thread)
        {
            this.attachments = new KikAttachmentList(this);
            this.thread = thread;

            // Seeds Random from a new Guid's hash instead of the default seed, so messages created
            // in the same instant don't draw from identically seeded generators.
            // KikMsgItemList.Add later overwrites this id.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        internal KikMsgItem(KikThread thread, Base.BaseKikMessageRecord record)
            : base(record)
        {
            this.thread = thread;

            // Keeps maxMsgId at the largest loaded id so later ids from KikMsgItemList.Add land
            // above it. For example, loading id 57 while the max is 40 sets it to 57, and the next
            // added message gets 58.
            if (record.id > thread.Owner.maxMsgId)
                thread.Owner.maxMsgId = record.id;

            attachments = new KikAttachmentList(this);
        }

        /// <summary>
        /// Chains to the thread-only constructor first, so the random id and attachment list exist
        /// before the sender, text and local time are set.
        /// </summary>
        internal KikMsgItem(KikThread thread, string sender, string content)
            : this(thread)
        {
            this.Record.number = sender;
            this.Record.text = content;
            this.Record.time = DateTime.Now;
        }

        /// <summary>
        /// When the item falls into the Implicative state, its attachments are cleared with it.
        /// </summary>
        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            if (this.ItemState == DataItemState.Implicative)
                attachments.Clear();
        }

        #region IMobileItemSync Members

        /// <summary>
        /// The task is not started here. It is queued for delayed commit on the manager, which
        /// requires the message to have a thread.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);

            thread.Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(null, null);
            return task;
        }
        #endregion
        #region SmsItem Members

        public KikThread Thread
        {
            get { return thread; }
        }

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        /// <summary>
        /// Returns 0 when the message has no thread.
        /// </summary>
        public int ThreadId
        {
            get
            {
                if (thread != null)
                    return thread.Id;
                return 0;
            }
        }

        #endregion

        #region IMsgItem Members

        IAttachmentList IMsgItem.Attachments
        {
            get { return attachments; }
        }

        internal KikAttachmentList Attachments
        {
            get { return attachments; }
        }

        MsgType IMsgItem2.MsgType
        {
            get { return MsgType; }
        }

        MsgNoticeType IMsgItem2.NoticeType
        {
            get { return NoticeType; }
        }

        string IMsgItem2.ToNumber
        {
            get { return ToNumber; }
        }


        string IMsgItem2.ToName
        {
            get { return ToName; }
        }

        #endregion
    }
}
