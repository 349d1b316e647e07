/*
 * Holds the messages of one Kik thread. With the manager-only constructor it instead owns a newly
 * created thread, and LoadAllMsg reports true. Added messages take the next id from the manager's
 * shared counter. Saving collects a task for each changed message into one combined task, queued
 * for delayed commit on the manager.
 */
using System.Collections.Generic;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikMsgItemList : Base.BaseMsgItemList<KikMsgItem, IKikMsgItem>, IKikMsgItemList
    {
        private KikManager kikManager = null;
        private KikThread owner = null;
        private int autoId = 0;
        private bool isLoadAll;

        internal KikMsgItemList(KikThread thread)
        {
            owner = thread;
            kikManager = thread.Owner;
            isLoadAll = false;
        }

        /// <summary>
        /// Creates its own KikThread as owner. That thread's constructor makes a separate message
        /// list of its own.
        /// </summary>
        internal KikMsgItemList(KikManager kikManager)
        {
            this.kikManager = kikManager;
            owner = new KikThread(kikManager);
            isLoadAll = true;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        #region IKikMsgItemList Members
        IKikMsgItem IKikMsgItemList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear scan that returns the first message with the given id, or null when none matches.
        /// </summary>
        public KikMsgItem Find(int id)
        {
            foreach (KikMsgItem item in this)
            {               
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Only messages reported by GetChanges contribute tasks. The combined task is queued
        /// rather than started.
        /// </summary>
        public override AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask mtask = new MultiAsyncTask(allCompleted, userState);
            foreach (KikMsgItem item in this.GetChanges())
            {
                mtask.Add(item.GetSaveTask(itemCallback, userState));
            }

            kikManager.AddTaskDelayCommit(mtask);

            return mtask;
        }

        /// <summary>
        /// autoid counts within this list starting at 1, while Id comes from the manager-wide
        /// maxMsgId, so ids keep rising across all threads. For example, a manager max of 12 gives
        /// this message Id 13 and leaves the max at 13.
        /// </summary>
        public IMsgItem Add(string number, string body)
        {
            KikMsgItem item = new KikMsgItem(owner, number, body);
            item.autoid = ++autoId;
            item.Id = ++kikManager.maxMsgId;

            // Add item.
            this.Add(item);

            return item;
        }

        public override MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Add | MobileSyncMethods.Modify | MobileSyncMethods.Delete; }
        }

        public override MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load | MobileSyncSupports.Save; }
        }

        public KikThread Owner
        {
            get { return owner; }
        }

        public bool LoadAllMsg
        {
            get { return isLoadAll; }
        }

        bool IMobileList<IMsgItem>.Remove(IMsgItem item)
        {
            return Remove(item);
        }

        IMsgItem IMobileList<IMsgItem>.this[int index]
        {
            get { return this[index]; }
        }
    }
}
