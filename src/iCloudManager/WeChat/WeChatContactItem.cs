using System;
using ZALRELIN.Device.iCloudBackup.WeChat;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatContactItem : DataItem<BaseWeChatContactRecord>,IWeChatContactItem
    {
        WeChatManager wechatManager;

        internal WeChatContactItem(WeChatManager manager)
        {
            this.wechatManager = manager;
        }

        internal WeChatContactItem(WeChatManager manager, BaseWeChatContactRecord record)
            :base(record)
        {
            this.wechatManager = manager;
        }

        internal WeChatContactItem(WeChatManager manager, string wechatid, string userName, 
            WechatContactType type, int flag, string encodename):this(manager)
        {
            this.WeChatId = wechatid;
            this.UserName = userName;
            this.Type = type;
            this.CertificationFlag = flag;
            this.EncodeUserName = encodename;
        }

        #region IDataItem Members

        public void Assign(object source)
        {
            IWeChatContactItem sourceItem = source as IWeChatContactItem;
            if (sourceItem != null)
            {
                this.WeChatId = sourceItem.WeChatId;
                this.UserName = sourceItem.UserName;
                this.Type = sourceItem.Type;
                this.CertificationFlag = sourceItem.CertificationFlag;
                this.EncodeUserName = sourceItem.EncodeUserName;
                this.HeadImages = sourceItem.HeadImages;
                this.Alias = sourceItem.Alias;
                this.Description = sourceItem.Description;
            }
        }

        #endregion

        #region IWeChatContactItem Members

        public IAsyncTask Save(SyncItemCompletedHandler completed,
            object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, userState);
            wechatManager.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed,
            object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        #endregion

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

        public string Account
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        public string Alias
        {
            get
            {
                return this.Record.alias;
            }
            set
            {
                this.Record.alias = value;
            }
        }

        public string Description
        {
            get
            {
                return this.Record.description;
            }
            set
            {
                this.Record.description = value;
            }
        }

        public WechatContactType Type
        {
            get
            {
                return this.Record.type;
            }
            set
            {
                this.Record.type = value;
            }
        }

        public string[] HeadImages
        {
            get
            {
                return this.Record.headimages;
            }
            set
            {
                this.Record.headimages = value;
            }
        }


        public string WeChatId
        {
            get
            {
                return this.Record.wechatid;
            }
            set
            {
                this.Record.wechatid = value;
            }
        }

        public string UserName
        {
            get
            {
                return this.Record.username;
            }
            set
            {
                this.Record.username = value;
            }
        }

        public int CertificationFlag
        {
            get
            {
                return this.Record.flag;
            }
            set
            {
                this.Record.flag = value;
            }
        }

        public string EncodeUserName
        {
            get
            {
                return this.Record.encodename;
            }
            set
            {
                this.Record.encodename = value;
            }
        }
    }
}
