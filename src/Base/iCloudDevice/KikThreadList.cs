/*
 * Holds a manager's Kik threads and creates the tasks that load them, load their statistics and
 * save them. A new thread gets the next id from the manager's maxThreadId, along with the given
 * numbers and time. Before saving, the list is sorted by time. Each changed thread then adds its
 * save task to one combined task, queued for delayed commit on the manager.
 */
using System;
using System.Collections.Generic;
using WUL;
using RService = MobileDevice.MobileResHelper.MsgResService;
using RDataItem = MobileDevice.MobileResRecord.MsgResItem;
using ZALRELIN.Common;
using ZALRELIN.Device.iCloudBackup.Kik;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class KikThreadList : Base.BaseMsgThreadList<KikThread, IKikThread>, IKikThreadList
    {
        private KikManager owner;
        /// <summary>
        /// Per-list counter for thread autoid; the first added thread gets 1.
        /// </summary>
        private int autoid = 0;

        internal KikThreadList(KikManager owner)
        {
            this.owner = owner;
        }

        #region BaseSyncDataItemList<SmsThread> Members

        /// <summary>
        /// Returns a LoadKikThreadListTask without starting it. The caller decides when to run it,
        /// as ClearAll does by adding it to a multi-task.
        /// </summary>
        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay,
            SyncCompletedHandler completed, object userState)
        {
            return new LoadKikThreadListTask(this, loadWay, completed, userState);
        }

        public override AsyncTask GetLoadStatTask(SyncCompletedHandler completed, object userState)
        {
            return new LoadKikStatTask(this, false, completed, userState);
        }

        public override AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            MultiAsyncTask mtask = new MultiAsyncTask(completed, userState);
            // Sorting with TimeComparer first fixes the order in which the changed threads' tasks
            // enter the combined task.
            ListSort(TimeComparer);
            foreach (KikThread thread in this.GetChanges())
            {
                mtask.Add(thread.GetSaveTask(itemCallback, userState));
            }

            owner.AddTaskDelayCommit(mtask);

            return mtask;
        }

        #endregion

        #region IKikThreadList Members

        IKikThread IKikThreadList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear scan that returns the first thread with the given id, or null when none matches.
        /// </summary>
        public KikThread Find(int id)
        {
            foreach (KikThread thread in this)
            {
                if (thread.Id == id)
                    return thread;
            }

            return null;
        }

        /// <summary>
        /// The id comes from ++owner.maxThreadId, so a max of 7 gives id 8 and leaves the max at 8.
        /// The numbers are added to the record's numberInfos, lastTime becomes the thread time, and
        /// ListAdd does the insertion.
        /// </summary>
        public IMsgThread Add(string[] numbers, DateTime lastTime)
        {
            KikThread thread = new KikThread(owner);
            thread.autoid = ++autoid;
            thread.Id = ++owner.maxThreadId;
            thread.Record.numberInfos.Add(numbers);
            thread.Time = lastTime;

            // call list method to do add.
            ListAdd(thread);

            return thread;
        }

        #endregion

        public KikManager Owner
        {
            get { return owner; }
        }

        /******************************/


        public override MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Add | MobileSyncMethods.Modify | MobileSyncMethods.Delete; }
        }

        public override MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load | MobileSyncSupports.Save; }
        }

        /// <summary>
        /// These explicit interface members forward to the base Find by numbers, Remove and the
        /// indexer.
        /// </summary>
        IMsgThread IMsgThreadList.Find(string[] numbers)
        {
            return Find(numbers);
        }

        bool IMobileList<IMsgThread>.Remove(IMsgThread item)
        {
            return Remove(item);
        }

        IMsgThread IMobileList<IMsgThread>.this[int index]
        {
            get { return this[index]; }
        }

    }
}
