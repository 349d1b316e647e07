/*
 * Holds the attachments of one Kik message and turns their pending changes into save work. New
 * attachments are bound to the owning message. Saving collects one task per changed attachment
 * into a combined task, which is queued on the manager reached through the message's thread so
 * that it runs when that manager's transaction commits.
 */
using System.Collections.Generic;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikAttachmentList : Base.BaseAttachmentList<KikAttachment, IKikAttachment>, IKikAttachmentList
    {
        private KikMsgItem owner = null;

        public KikAttachmentList(KikMsgItem msgItem)
        {
            owner = msgItem;
        }

        /// <summary>
        /// The attachment gets the owning message as its owner before it is added, so its own Save
        /// can later reach the manager through the message's thread.
        /// </summary>
        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            KikAttachment attachment = new KikAttachment(owner, title, fileName, mimeType, mediaType);
            Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Only entries reported by GetChanges contribute a task, and unchanged attachments add
        /// nothing. The combined task is queued for delayed commit instead of being started here.
        /// It is returned so the caller can follow completion through allCompleted.
        /// </summary>
        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask mtask = new MultiAsyncTask(allCompleted, userState);
            foreach (KikAttachment attachment in this.GetChanges())
            {
                mtask.Add(attachment.GetSaveTask(itemCallback, userState));
            }

            owner.Thread.Owner.AddTaskDelayCommit(mtask);
            return mtask;
        }

        public KikMsgItem Owner
        {
            get { return owner; }
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Add | MobileSyncMethods.Modify | MobileSyncMethods.Delete;
            }
        }


        /// <summary>
        /// These explicit interface members forward to the base list, so callers holding the
        /// general attachment interfaces get the same lookup, removal and indexing.
        /// </summary>
        IAttachment IAttachmentList.Find(object id)
        {
            return Find(id);
        }

        bool IMobileList<IAttachment>.Remove(IAttachment item)
        {
            return Remove(item);
        }

        IAttachment IMobileList<IAttachment>.this[int index]
        {
            get { return this[index]; }
        }
    }
}
