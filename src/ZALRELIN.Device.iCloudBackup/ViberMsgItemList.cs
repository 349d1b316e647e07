/*
 * Holds Viber messages, either for one thread or, when built from the manager, for all messages,
 * as LoadAllMsg reports. Each new message gets two numbers: autoid from this list's own counter,
 * and Id from the manager's shared maxMsgId, which keeps ids unique across lists. Saving collects
 * a save task for each changed item into one MultiAsyncTask and queues it on the manager for
 * delayed commit. Loading does no work and reports success.
 */
using MobileAsyncTasks;
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Tasks;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Viber消息项列表
    /// </summary>
    class ViberMsgItemList : BaseMsgItemList<ViberMsgItem, IViberMsgItem>, IViberMsgItemList
    {
        private ViberManager viberManager;
        private ViberThread owner;

        /// <summary>
        /// Counter for autoid values; it starts at 0, so the first message added gets autoid 1.
        /// </summary>
        private int autoId;
        private bool isLoadAll;//是否是加载所有消息
       
        internal ViberMsgItemList(ViberThread thread)
        {
            this.owner = thread;
            this.viberManager = thread.Owner;
            this.isLoadAll = false;
        }

        /// <summary>
        /// An all-messages list has no owning thread, so the messages it adds get a null thread and
        /// ThreadId 0.
        /// </summary>
        internal ViberMsgItemList(ViberManager viberManager)
        {
            this.viberManager = viberManager;
            this.isLoadAll = true;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }


        IViberMsgItem IViberMsgItemList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Scans the list by Id and returns null when nothing matches; the new modifier hides the
        /// base Find.
        /// </summary>
        public new ViberMsgItem Find(int id)
        {
            foreach (ViberMsgItem item in this)
            {
                if (item.Id== id)
                    return item;
            }

            return null;
        }

        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            // Only the items returned by GetChanges get a save task inside the combined task.
            foreach (ViberMsgItem item in GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            // The combined task is queued for delayed commit and also returned to the caller.
            this.viberManager.AddTaskDelayCommit(task);
                
            return task;
        }

        public ViberMsgItem Add(String chatid,DateTime modifytime,String msg,String status,int type,String sender) 
        {
     
            ViberMsgItem item = new ViberMsgItem(this.owner, sender, msg);
            // The current time set by the constructor is replaced by modifytime, and status goes
            // into the record state.
            item.Record.time = modifytime;
            item.Record.state = status;
         
            // For example, with autoId 2 and maxMsgId 12, the new item gets autoid 3 and Id 13;
            // this Id replaces the random id from the constructor.
            item.autoid = ++autoId;
            item.Id = ++viberManager.maxMsgId;

            this.Add(item);
               
            return item;
        }
     
        public IMsgItem Add(string number, string body)
        {
            ViberMsgItem item = new ViberMsgItem(this.owner, number, body);
            item.autoid = ++autoId;
            item.Id = ++viberManager.maxMsgId;
            this.Add(item);
            return item;
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Get | MobileSyncMethods.Put | MobileSyncMethods.Clear; }
        }

        public ViberThread Owner
        {
            get { return this.owner; }
        }

        public bool LoadAllMsg { get { return this.isLoadAll; } }

        #region IMsgItemList 成员

        bool IMobileList<IMsgItem>.Remove(IMsgItem item)
        {

            // The as-cast gives null for a message of any other type, and that null is passed on
            // to base Remove.
            return base.Remove(item as ViberMsgItem);
        }

        IMsgItem IMobileList<IMsgItem>.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
