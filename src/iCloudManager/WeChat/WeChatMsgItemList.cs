using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatMsgItemList : Base.BaseMsgItemList<WeChatMsgItem, IWeChatMsgItem>, IWeChatMsgItemList
    {
        private WeChatManager weChatManager;
        private WeChatThread owner;

        private bool isLoadAll;

        #region 构造函数

        /// <summary>
        /// 构造函数，某个短信线程自己跟踪的短信息列表
        /// </summary>
        /// <param name="thread"></param>
        internal WeChatMsgItemList(WeChatThread thread)
        {
            this.owner = thread;
            this.weChatManager = thread.Owner;
        }

        /// <summary>
        /// 短信管理器的短信消息列表，用于加载所有短信息
        /// </summary>
        /// <param name="weChatManager"></param>
        internal WeChatMsgItemList(WeChatManager weChatManager)
        {
            this.weChatManager = weChatManager;
            this.owner = new WeChatThread(weChatManager);
            this.isLoadAll = true;
        }


        #endregion

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        #region IWeChatMsgItemList 成员

        IWeChatMsgItem IWeChatMsgItemList.Find(Int64 serverId)
        {
            return this.Find(serverId);
        }

        public WeChatMsgItem Find(Int64 serverId)
        {
            foreach (WeChatMsgItem item in this)
            {
                if (item.ServerId == serverId)
                {
                    return item;
                }
            }
            return null;
        }

        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            this.ListSort(this.TimeComparer);
            foreach (WeChatMsgItem item in this.GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            this.weChatManager.AddTaskDelayCommit(task);
            return task;
        }

        #endregion

        #region IMsgItemList 成员

        public IMsgItem Add(string number, string body)
        {
            WeChatMsgItem item = new WeChatMsgItem(this.owner, number, body);
            base.Add(item);
            return item;
        }

        #endregion

        #region IMobileList<IMsgItem> 成员

        bool IMobileList<IMsgItem>.Remove(IMsgItem item)
        {
            return base.Remove(item);
        }

        IMsgItem IMobileList<IMsgItem>.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

        #region IMobileListSync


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

        #endregion

        
        public WeChatThread Owner
        {
            get
            {
                return this.owner;
            }
        }

        public bool LoadAllMsg
        {
            get
            {
                return this.isLoadAll;
            }
        }
    }
}
