using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.WeChat;
using ZALRELIN.Device.iCloudBackup.WeChat;

namespace ZALRELIN.Device.iCloudBackup
{
    class WeChatThreadList : Base.BaseMsgThreadList<WeChatThread, IWeChatThread>, IWeChatThreadList
    {
        private WeChatManager owner;
        private int autoid;

        internal WeChatThreadList(WeChatManager owner)
        {
            this.owner = owner;
        }

        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay,
            SyncCompletedHandler completed, object userState)
        {
            return new LoadWeChatThreadListTask(this, loadWay, completed, userState);
        }

        public override AsyncTask GetLoadStatTask(SyncCompletedHandler completed,
            object userState)
        {
            if (this.SyncState != SyncState.Complete)
            {
                return new LoadWeChatStatTask(this, false, completed, userState);
            }
            return new DummyAsyncTask(true, completed, userState);
        }

        public override AsyncTask GetSaveTask(SyncCompletedHandler completed,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);
            this.ListSort(this.TimeComparer);
            foreach (WeChatThread thread in this.GetChanges())
            {
                task.Add(thread.GetSaveTask(itemCallback, userState));
            }
            this.owner.AddTaskDelayCommit(task);
            return task;
        }

        #region IWeChatThreadList 成员

        IWeChatThread IWeChatThreadList.Find(string chatid)
        {
            return this.Find(chatid);
        }

        public WeChatThread Find(string chatid)
        {
            foreach (WeChatThread thread in this)
            {
                if (String.Equals(thread.Id, chatid, StringComparison.OrdinalIgnoreCase))
                {
                    return thread;
                }
            }
            return null;
        }

        public IMsgThread Add(string[] numbers, DateTime lastTime)
        {
            WeChatThread thread = new WeChatThread(this.owner);

            thread.autoid = ++this.autoid;
            thread.Time = lastTime;
            base.ListAdd(thread);
            return thread;
        }

        #endregion

        #region IMsgThreadList 成员

        IMsgThread IMsgThreadList.Find(string[] numbers)
        {
            return base.Find(numbers);
        }

        #endregion

        #region IMobileList<IMsgThread> 成员

        bool IMobileList<IMsgThread>.Remove(IMsgThread item)
        {
            return base.Remove(item);
        }

        IMsgThread IMobileList<IMsgThread>.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        #endregion

        #region IMobileListSync Members

        public WeChatManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.ReadSync | MobileSyncMethods.WriteSync | MobileSyncMethods.ReadWriteSync;
            }
        }

        #endregion
    }
}
