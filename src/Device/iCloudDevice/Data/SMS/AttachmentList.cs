using System.Collections.Generic;
using Microsoft.Win32;

using ZALRELIN.Device;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.Base;


namespace ZALRELIN.Device.iCloudBackup
{
    internal class AttachmentList : BaseAttachmentList<Attachment, IAttachment>, IAttachmentList, IMobileList<IAttachment>
    {
        private SmsItem smsItem;

        public AttachmentList(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }

        #region IAttachmentList 成员

        IAttachment IAttachmentList.Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            return this.Add(title,fileName,mimeType,mediaType);
        }

        public Attachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            Attachment newObj = new Attachment(this.smsItem, title, fileName, mimeType, mediaType);
            this.Add(newObj);
            return newObj;
        }

        #endregion

        #region ISyncList 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            LoadSMSAttachmentListTask task = new LoadSMSAttachmentListTask(this, false, callback, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;

        }

        #endregion

        public SmsItem SmsItem
        {
            get
            {
                return this.smsItem;

            }
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Add | MobileSyncMethods.Delete;
            }
        }

        public override MobileSyncSupports SyncSupports
        {
            get 
            {
                return MobileSyncSupports.Overall;
            }
        }

        #region IAttachmentList 成员

        IAttachment IAttachmentList.Find(object id)
        {
            return base.Find(id);
        }


        bool IMobileList<IAttachment>.Remove(IAttachment item)
        {
            return base.Remove(item);
        }

        IAttachment IMobileList<IAttachment>.this[int index] { get { return base[index]; } }

        #endregion

    }
}
