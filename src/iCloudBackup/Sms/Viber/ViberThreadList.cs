/*
 * Lists the Viber conversations of an iCloud backup and provides load, statistics, save, find and
 * add operations for them. Load and statistics tasks are created by dedicated task classes. Saving
 * sorts the list by time and gathers one save task per changed thread. The combined task is queued
 * on the owning ViberManager's transaction, so it runs on the next commit. New threads get ids
 * from the manager's shared maxThreadId counter.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Viber;

namespace ZALRELIN.Device.iCloudBackup
{
    class ViberThreadList : BaseMsgThreadList<ViberThread, IViberThread>, IViberThreadList
    {
        ViberManager owner;
        /// <summary>
        /// Counts threads created through Add on this list, and its value is copied into each new
        /// thread's autoid.
        /// </summary>
        int autoid;

        internal ViberThreadList(ViberManager owner)
        {
            this.owner = owner;
        }

        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return new LoadViberThreadListTask(this, loadWay, completed, userState);
        }

        public override AsyncTask GetLoadStatTask(SyncCompletedHandler completed, object userState)
        {
            return new LoadViberStatTask(this, false, completed, userState);
        }

        /// <summary>
        /// Unlike the call-log list, this method queues the combined task itself. Each child comes
        /// from GetSaveTask, not Save, so no thread is queued twice.
        /// </summary>
        public override AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(completed, userState);
            this.ListSort(new Comparison<ViberThread>(TimeComparer));
            foreach (ViberThread item in GetChanges())
            {
                task.Add(item.GetSaveTask(itemCallback, userState));
            }
            owner.AddTaskDelayCommit(task);
            return task;
        }

        #region IRecoveryViberManager Members

        IViberThread IViberThreadList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear scan by thread id that returns null when no thread matches.
        /// </summary>
        public ViberThread Find(int id)
        {
            foreach (ViberThread item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region IRecoveryMsgResManager Members
        /// <summary>
        /// Takes the next id after the highest id loaded or created. For example, with threads 3
        /// and 7 loaded, the new thread gets 8 and maxThreadId becomes 8.
        /// </summary>
        public IMsgThread Add(string[] numbers, DateTime lastTime)
        {
            ViberThread thread = new ViberThread(this.owner);
            thread.autoid = ++this.autoid;
            thread.Id = ++this.owner.maxThreadId;
            thread.Record.numberInfos.Add(numbers);
            thread.Time = lastTime;
            this.ListAdd(thread);
            return thread;
        }

        #endregion

        #region IMobileSync Members

        public override MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Append | MobileSyncMethods.Load | MobileSyncMethods.Update; } }

        #endregion

        #region IRecoveryViberManager Members

        public ViberManager Owner { get { return owner; } }

        #endregion

        #region IMobileSync Members

        public override MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load | MobileSyncSupports.Save; } }

        #endregion

        /// <summary>
        /// The explicit interface members below forward to the base list.
        /// </summary>
        IMsgThread IMsgThreadList.Find(string[] numbers)
        {
            return base.Find(numbers);
        }

        bool IMobileList<IMsgThread>.Remove(IMsgThread item)
        {
            return base.Remove(item);
        }

        IMsgThread IMobileList<IMsgThread>.this[int index]
        {
            get { return base[index]; }
        }
    }
}
