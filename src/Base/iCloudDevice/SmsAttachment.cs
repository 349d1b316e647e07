/*
 * Represents one attachment of a Kik message, wrapping an attachment record and keeping the
 * message that owns it. A constructor takes the owner alone, the owner with title, file name, MIME
 * type and media type to fill the record, or the owner with an existing record. Saving queues its
 * task on the manager reached through the message's thread. The id is exposed as an int and, for
 * the id-keyed item interface, as an object.
 */
using ZALRELIN.Common;
using RUtil = MobileDevice.MobileResHelper.MobileResUtils;
using RSms = MobileDevice.MobileResRecord.SmsResItem;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikAttachment : Base.BaseKikAttachment<Base.BaseKikMsgAttachmentRecord>, IKikAttachment
    {
        private KikMsgItem owner = null;

        public KikAttachment(KikMsgItem msgItem)
        {
            this.owner = msgItem;
        }

        public KikAttachment(KikMsgItem owner, string title, string fileName, string mimeType, MediaType mediaType)
        {
            this.owner = owner;
            Record.From(title, fileName, mimeType, mediaType);
        }

        public KikAttachment(KikMsgItem msgItem, Base.BaseKikMsgAttachmentRecord newRecord)
            : base(newRecord)
        {
            this.owner = msgItem;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            // Reaches the manager through owner.Thread.Owner, so the owning message must have a
            // thread.
            AsyncTask task = GetSaveTask(completed, userState);

            owner.Thread.Owner.AddTaskDelayCommit(task);
            return task;
        }


        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #region KikAttachment Members

        public KikMsgItem Owner
        {
            get { return this.owner; }
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        #endregion

        #region IObjectIdKeyDataItem Members

        /// <summary>
        /// Returns Record.id boxed as an object for the id-keyed item interface.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }
        #endregion
    }
}
