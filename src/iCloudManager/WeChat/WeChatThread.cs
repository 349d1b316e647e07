using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.WeChat;
using ZALRELIN.Common.Base;
using ZALRELIN.Device.iCloudBackup.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatThread : BaseMsgThread<BaseWeChatChatRecord>, IWeChatThread
    {
        private WeChatManager owner;
        private WeChatMsgItemList items;
        internal int autoid;
        internal int maxlocalid;

        #region 构造函数

        internal WeChatThread(WeChatManager owner)
        {
            this.owner = owner;
            this.items = new WeChatMsgItemList(this);
            this.items.ItemChanged += new DataItemChangeEventHandler(OnSmsItemChanged);
        }

        internal WeChatThread(WeChatManager owner, BaseWeChatChatRecord record)
            :base(record)
        {
            this.owner = owner;
            this.items = new WeChatMsgItemList(this);
            this.items.ItemChanged += new DataItemChangeEventHandler(OnSmsItemChanged);
        }

        public void UpdateLocalId(int id)
        {
            if (id > this.maxlocalid)
            {
                this.maxlocalid = id;
            }
        }

        public int IncLocalId()
        {
            maxlocalid++;
            return maxlocalid;
        }

        #endregion

        public override void Assign(object source)
        {
            base.Assign(source);
            IWeChatThread sourceThread = source as IWeChatThread;
            if (sourceThread != null)
            {
                this.Id = sourceThread.Id;
                this.HeadImage = sourceThread.HeadImage;
                this.Snippet = ((IMsgThread)sourceThread).Snippet;

                this.UnReadCount = sourceThread.UnReadCount;
            }
        }

        #region Item

        private void OnSmsItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                //属性变更后置状态为脏
                case DataItemAction.Set:
                case DataItemAction.Add:
                case DataItemAction.Remove:
                    if (this.ItemState == DataItemState.Unchanged)
                    {
                        this.SetModified();
                    }
                    break;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            if (this.ItemState == DataItemState.Deleted)
            {
                this.items.Clear();
            }
        }

        #endregion

        #region IWeChatThread Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask asyncTask = new AsyncTask(completed, userState);
            asyncTask.Start();
            return asyncTask;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);
            this.Owner.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(null, null);
            if (this.HasChange)
            {
                task.Add(new SaveWeChatThreadTask(this, completed, userState));
            }
            task.Add(this.Items.GetSaveTask(null, null, null));

            return task; 
        }

        private static bool ContainsNumber(string value, IEnumerable<string> list)
        {
            foreach (string number in list)
            {
                if (PhoneNumberUtils.compare(value, number, true)) return true;
            }
            return false;
        }

        #endregion

        #region IWeChatThread

        public WeChatManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        public WeChatMsgItemList Items
        {
            get
            {
                return this.items;
            }
        }

        IMsgItemList IMsgThread.Items
        {
            get
            {
                return this.items;
            }
        }

        public int UnReadCount
        {
            get
            {
                return this.Record.unreadcount;
            }
            set
            {
                this.Record.unreadcount = value;
            }
        }

        public string StrRes
        {
            get
            {
                return this.Record.strres;
            }
            set
            {
                this.Record.strres = value;
            }
        }

        public byte[] ByteRes
        {
            get
            {
                return this.Record.byres;
            }
            set
            {
                this.Record.byres = value;
            }
        }

        public string[] HeadImage
        {
            get
            {
                return this.Record.chatImage;
            }
            set
            {
                this.Record.chatImage = value;
            }
        }

        public string Id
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
        #endregion
    }
}
