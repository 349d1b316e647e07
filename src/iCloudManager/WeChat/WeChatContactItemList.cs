using System;
using ZALRELIN.Device;
using ZALRELIN.Device.iCloudBackup.WeChat;
using ZALRELIN.Device.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatContactItemList : DataItemList<WeChatContactItem, IWeChatContactItem>
        ,IWeChatContactItemList
    {
        private WeChatManager wechatManager;
        private SyncState syncState;
    #region 构造函数
        internal WeChatContactItemList(WeChatManager manager)
        {
            this.wechatManager = manager;
        }
        #endregion

        #region IWeChatContact 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            LoadWeChatContactListTask task = new LoadWeChatContactListTask(this, MobileResLoadWay.All, callback, userState);
            task.Start();
            return task;
        }
        #endregion

        IWeChatContactItem IWeChatContactItemList.Find(string userName)
        {
            return this.Find(userName);
        }

        public WeChatContactItem Find(string userName)
        {
            foreach (WeChatContactItem item in this)
            {
                if (item.UserName.Equals(userName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        #region Sync

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback,
            object userState)
        {
            AsyncTask task = this.GetSaveTask(completed, itemCallback, userState);
            wechatManager.AddTaskDelayCommit(task);
            return task;
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            foreach (WeChatContactItem item in this.GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            return task;
        }

        

        #endregion

        #region IWeChatContactItemList Members

        public WeChatContactItem Add(string wechatid, string userName, WechatContactType type, int flag, string encodename)
        {
            WeChatContactItem item = new WeChatContactItem(this.wechatManager,
                wechatid, userName, type, flag, encodename);
            this.Add(item);
            return item;
        }

        IWeChatContactItem IWeChatContactItemList.Add(string wechatid,
            string userName, WechatContactType type, int flag, string encodename)
        {
            return this.Add(wechatid, userName, type, flag, encodename);
        }

        #endregion

        #region IMobileListSync Members

        public MobileSyncMethods SupportSyncMethods
        {
            get { 
                return MobileSyncMethods.ReadSync | MobileSyncMethods.WriteSync | MobileSyncMethods.ReadWriteSync;
                }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { 
                return MobileSyncSupports.IncLoad;
            }
        }

        #endregion

        public WeChatManager Owner
        {
            get
            {
                return this.wechatManager;
            }
        }
    }
}
