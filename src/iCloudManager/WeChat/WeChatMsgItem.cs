using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatMsgItem : BaseMsgItem<BaseWeChatMsgRecord>, IWeChatMsgItem
    {
        private WeChatThread thread;
        private WeChatAttachmentList attachments;
        private string[] headImages;

        #region 构造函数

        internal WeChatMsgItem(WeChatThread thread)
        {
            this.attachments = new WeChatAttachmentList(this);
            this.thread = thread;
        }

        internal WeChatMsgItem(WeChatThread thread, BaseWeChatMsgRecord record)
            : base(record)
        {
            this.thread = thread;
            this.attachments = new WeChatAttachmentList(this);
        }

        internal WeChatMsgItem(WeChatThread thread, string number, string body)
            : this(thread)
        {
            this.LocalId = thread.IncLocalId();
            this.Number = number;
            this.Body = body;
        }

        #endregion

        public override void Assign(object source)
        {
            base.Assign(source);
            IWeChatMsgItem sourceItem = source as IWeChatMsgItem;
            if (sourceItem != null)
            {
                this.TableId = sourceItem.TableId;
                this.ServerId = sourceItem.ServerId;
                this.MsgType = sourceItem.MsgType;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            if ((this.ItemState & DataItemState.Deleted) != 0)
            {
                this.attachments.Clear();
            }
        }

        #region IWeChatMsgItem Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);
            this.thread.Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(null, null);
            task.Add(this.Attachments.GetSaveTask(null, null, null));

            return task;
        }
        #endregion

        #region IWeChatMsgItem 成员
        public WeChatThread Thread
        {
            get
            {
                return this.thread;
            }
        }

        public string ThreadId
        {
            get
            {
                return this.thread.Id;
            }
        }

        public int TableId
        {
            get
            {
                return this.Record.tableid;
            }
            set
            {
                this.Record.tableid = value;
            }
        }

        public int LocalId
        {
            get
            {
                return this.Record.localid;
            }
            set
            {
                this.Record.localid = value;
            }
        }

        public Int64 ServerId
        {
            get
            {
                return this.Record.serverid;
            }
            set
            {
                this.Record.serverid = value;
            }
        }

        public string ContactId
        {
            get
            {
                return this.Record.number;;
            }
            set
            {
                this.Record.number = value;
            }
        }
        #endregion

        #region IMsgItem 成员

        IAttachmentList IMsgItem.Attachments
        {
            get
            {
                return this.attachments;
            }
        }

        public WeChatAttachmentList Attachments
        {
            get
            {
                return this.attachments;
            }
        }

        #endregion

        #region IMsgItem2 Members

        public int Id
        {
            get
            {
                return this.Record.localid;
            }
            set
            {
                this.Record.localid = value;
            }
        }

        public string[] HeadImage
        {
            get
            {
                return this.headImages;
            }
            set
            {
                this.headImages = value;
            }
        }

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
