using System.Drawing.Imaging;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.WeChat;
using ZALRELIN.Device.iCloudBackup.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatAttachment : BaseLocalAttachment<BaseWeChatAttachmentRecord>, IWeChatAttachment
    {
        private WeChatMsgItem msgItem;

        #region 构造函数

        public WeChatAttachment(WeChatMsgItem msgItem)
        {
            this.msgItem = msgItem;
        }

        public WeChatAttachment(WeChatMsgItem msgItem, string title, string fileName, string mimeType, MediaType mediaType)
            : this(msgItem)
        {
            this.Record.From(title, fileName, mimeType, mediaType);
        }

        public WeChatAttachment(WeChatMsgItem msgItem, BaseWeChatAttachmentRecord record)
            : base(record)
        {
            this.msgItem = msgItem;
        }


        #endregion

        public override void Assign(object src)
        {
            base.Assign(src);
            IWeChatAttachment wechatAttachSrc = src as IWeChatAttachment;
            if (wechatAttachSrc != null)
            {
                this.PreviewPath = wechatAttachSrc.PreviewPath;
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) 
        {
            AsyncTask task = this.GetSaveTask(completed, userState);
            this.msgItem.Thread.Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return new SaveWeChatAttachmentTask(this, completed, userState);
        }

        public WeChatMsgItem MsgItem
        {
            get
            {
                return msgItem;
            }
        }

        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }

        /// <summary>
        /// 媒体项ID
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.id;
            }
        }

        /// <summary>
        /// 在iCloud中的预览路径，用于备份
        /// </summary>
        string IWeChatAttachment.PreviewPath
        {
            get
            {
                return this.PreviewPath;
            }
            set
            {
                this.PreviewPath = value;
            }
        }
    }
}
