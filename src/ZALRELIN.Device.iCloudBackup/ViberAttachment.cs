/*
 * Represents one attachment of a Viber message and is tied to the ViberMsgItem that owns it. An
 * attachment is created empty, from a title, file name, MIME type and media type, or from an
 * existing record. Save builds a save task and queues it for delayed commit on the Viber manager,
 * reached through the message's thread.
 */
using MobileAsyncTasks;
using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Tasks;
using ZALRELIN.Device.iCloudBackup.Utility;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 附件
    /// </summary>
    class ViberAttachment : BaseLocalAttachment<BaseViberAttachmentRecord>, IViberAttachment
    {
        private ViberMsgItem owner;

        public ViberAttachment(ViberMsgItem owner)
        {
            this.owner = owner;
        }

        public ViberAttachment(ViberMsgItem owner, String title, String fileName, String mimeType, MediaType mediaType)
        {
            this.owner = owner;
            // The record's fields are set from the four given values through Record.From.
            Record.From(title, fileName, mimeType, mediaType);
        }

        public ViberAttachment(ViberMsgItem owner, BaseViberAttachmentRecord newRecord)
            : base(newRecord)
        {
            this.owner = owner;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            // The task is not run here. It goes to the delayed-commit queue of the thread's owner
            // and is returned so the caller can follow it.
            owner.Thread.Owner.AddTaskDelayCommit(task);
            return task;
            

        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public ViberMsgItem MsgItem
        {
            get { return owner; }
        }

        #region IViberAttachment 成员

        /// <summary>
        /// Id reads and writes the record id directly; nothing here checks that it is unique.
        /// </summary>
        public int Id
        {
            get { return this.Record.id;}
            set { this.Record.id = value; }
        }

        /// <summary>
        /// These explicit IAttachment2 members expose the base Data and Duration.
        /// </summary>
        IAttachmentData IAttachment2.Data
        {
            get { return Data; }
        }

        TimeSpan IAttachment2.Duration
        {
            get { return Duration; }
        }

        #endregion
    }
}
