using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.WeChat;
using ZALRELIN.Device.iCloudBackup.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatAttachmentList : Base.BaseAttachmentList<WeChatAttachment, IWeChatAttachment>, IWeChatAttachmentList
    {
        private WeChatMsgItem msgItem;

        public WeChatAttachmentList(WeChatMsgItem msgItem)
        {
            this.msgItem = msgItem;
        }


        #region IAttachmentList Members

        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            WeChatAttachment item = new WeChatAttachment(this.msgItem, title, fileName, mimeType, mediaType);
            this.Add(item);
            return item;
        }

        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay,
            SyncCompletedHandler callback, object userState)
        {
            return new LoadWeChatAttachmentListTask(this, loadWay,
                callback, userState);
        }

        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            foreach (WeChatAttachment item in this.GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            this.msgItem.Thread.Owner.AddTaskDelayCommit(task);
            return task;
        }

        public WeChatMsgItem SmsItem
        {
            get
            {
                return this.msgItem;
            }
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.ReadSync | MobileSyncMethods.WriteSync | MobileSyncMethods.ReadWriteSync;
            }
        }

        public override MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.IncLoad;
            }
        }

        IAttachment IAttachmentList.Find(object id)
        {
            return base.Find(id);
        }

        bool IMobileList<IAttachment>.Remove(IAttachment item)
        {
            return base.Remove(item);
        }

        IAttachment IMobileList<IAttachment>.this[int index]
        {
            get
            {
                return base[index];
            }
        }



        #endregion
    }
}
