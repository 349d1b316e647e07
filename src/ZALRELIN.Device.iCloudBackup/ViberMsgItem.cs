/*
 * Represents one Viber message in a thread, with its attachment list and record fields such as id,
 * attachment id, call type and duration. Items loaded from a record raise the Viber manager's
 * maxMsgId, so ids given to new messages stay above loaded ones. A new empty item starts with a
 * random id, which ViberMsgItemList.Add then replaces with the next maxMsgId. Save queues a save
 * task on the manager for delayed commit.
 */
using MobileAsyncTasks;
using System;
using ZALRELIN.Database;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Tasks;
using ZALRELIN.Device.iCloudBackup.Utility;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// IOS设备Viber消息
    /// </summary>
    class ViberMsgItem : BaseMsgItem<BaseViberMessageRecord>, IViberMsgItem
    {
        private ViberThread thread;
        private ViberAttachmentList attachments;

        /// <summary>
        /// Sequence number set by ViberMsgItemList.Add from the list's own counter; it is separate
        /// from Id.
        /// </summary>
        internal int autoid;

        internal ViberMsgItem(ViberThread thread)
        {
            this.thread = thread;
            attachments = new ViberAttachmentList(this);
            // The generator is seeded from the hash of a fresh Guid, so items created in quick
            // succession do not share a seed. Random.Next gives a non-negative id.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            
            Record.id = random.Next();
        }

        internal ViberMsgItem(ViberThread thread, BaseViberMessageRecord record)
            : base(record)
        {
            this.thread = thread;
            attachments = new ViberAttachmentList(this);
            // For example, loading records with ids 4 and 12 leaves maxMsgId at 12, so the next
            // message added through the list gets 13.
            if (record.id > thread.Owner.maxMsgId)
                thread.Owner.maxMsgId = record.id;//保证消息Id的唯一性
        }

  

        /// <summary>
        /// Fills in the sender and text and stamps the current local time; ViberMsgItemList.Add can
        /// later overwrite the time.
        /// </summary>
        internal ViberMsgItem(ViberThread thread, String sender, String content)
            : this(thread)
        {
            Record.number = sender;
            Record.text = content;
            Record.time = DateTime.Now;
      
        }
    

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            // As with attachments, the task is queued on the manager through the thread, not run
            // directly.
            this.thread.Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return new MultiAsyncTask(null, null);
        }

       
       
        #region IViberMsgItem 成员

        public ViberThread Thread
        {
            get { return this.thread; }
        }

   

        public int Id
        {
            get
            {
                return Record.id;

            }
            set { Record.id = value; }
        }
        public int AttachmentId
        {
            get
            {
                return Record.attachmentid;

            }
            set { Record.attachmentid = value; }
        }


        public int ThreadId
        {
            get 
            {
                // A message without a thread, such as one added to an all-messages list, reports
                // ThreadId 0.
                if (this.thread != null)
                    return this.thread.Id;
                else
                    return 0;

            }
        }

        public CallType CallType
        {
            get { return Record.calltype; }
            set { Record.calltype = value; }
        }

        public ExtCallType ExCallType
        {
            get { return Record.extcalltype; }
            set { Record.extcalltype = value; }
        }

        public TimeSpan Duration
        {
            get { return Record.duration; }
            set { Record.duration = value; }
        }

        #endregion

        #region IMsgItem 成员

   

        /// <summary>
        /// All three constructors create the attachment list, so Attachments is never null.
        /// </summary>
        IAttachmentList IMsgItem.Attachments
        {
            get { return attachments; }
        }

        public ViberAttachmentList Attachments
        {
            get { return attachments; }
        }

        #endregion

        #region IMsgItem2 成员

        MsgType IMsgItem2.MsgType
        {
            get { return this.MsgType; }
        }

        MsgNoticeType IMsgItem2.NoticeType
        {
            get { return this.NoticeType; }
        }

        string IMsgItem2.ToNumber
        {
            get { return this.ToNumber; }
        }

        string IMsgItem2.ToName
        {
            get { return this.ToName; }
        }

        #endregion
    }
}
