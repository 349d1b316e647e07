/*
 * Keeps the reminders read from a backup's reminders database as a read-only list. Load builds a
 * task around LoadReminders and starts it. LoadReminders first runs a RemindersDBLoadTask as a
 * child task to obtain the database path. It then opens the file with ReminderDB and turns each
 * record into a Reminder. The syncState field moves from Syncing to Synchronized or Error
 * depending on whether any record set was read. The owning ReminderManager is shared by every
 * Reminder and also receives the database size.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.IOSConnection;
using ZALRELIN.IOSConnection.MobileDevice;
using ZALRELIN.IOSConnection.MobileDevice.Protocols;
using ZALRELIN.Device.iCloudBackup;
using ZALRELIN.Common.VirtualFS;

namespace ZALRELIN.Device.iCloudBackup {
    internal class ReminderList : DataItemList<Reminder,IReminder>,
        IReminderList {
        /// <summary>
        /// Passed to every Reminder this list creates; LoadReminders also reads the device from it
        /// and writes DBSize to it.
        /// </summary>
        private ReminderManager owner;
        
        public ReminderList(ReminderManager owner) {
            this.owner = owner;
        }

        #region IReminderList 成员

        /// <summary>
        /// Uses the base Add, whereas loading uses ListAdd followed by AcceptChanges on each item.
        /// </summary>
        public IReminder Add(string title, DateTime dueTime) {
            Reminder item = new Reminder(owner, title, dueTime);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Scans the list in order, so with duplicate ids the first match wins; returns null when
        /// nothing matches.
        /// </summary>
        public IReminder Find(int id) {
            foreach (IReminder reminder in this) {
                if (reminder.Id == id) {
                    return reminder;
                }
            }
            return null;
        }

        #endregion

        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
            return Load(MobileResLoadWay.Default, completed, userState);
        }

        /// <summary>
        /// Always requests a full load and returns the task after starting it.
        /// </summary>
        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState) {
            return GetLoadTask(SyncLoadKind.Full, loadWay, completed, userState).Start(
                ExpectTaskState.Synchronize);
        }

        #endregion

        /// <summary>
        /// Returns the task without starting it, so a caller can run it in its own way, unlike
        /// Load.
        /// </summary>
        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState) {
            return GetLoadTask(SyncLoadKind.Full, MobileResLoadWay.Default, completed, userState);
        }

        internal AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState) {
            return AsyncTask.NewTask(
                "LoadReminders",
                new AsyncTaskFunc<SyncLoadKind, MobileResLoadWay>(LoadReminders),
                loadKind,
                loadWay,
                completed,
                userState);
        }

        /// <summary>
        /// Returns true only when the database produced a non-null record set; an empty but
        /// non-null set still counts as success, with zero items.
        /// </summary>
        private bool LoadReminders(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay) {
            Loger.Info("<iCloud_Reminder> LoadReminders ");
            
            bool gotReminders = false;
            // Set before taking the lock, so callers see Syncing while the load waits or runs.
            syncState = SyncState.Syncing;
            iCloudDevice device = owner.Device;
            
            // Clearing and refilling happen under SyncRoot, so the list is not seen half-rebuilt
            // by code that also locks SyncRoot.
            lock (SyncRoot) {//线程锁
                // The old contents are dropped first, so any failure below leaves the list empty.
                ListClear();

                // The child task gets no callbacks; its outcome is read through ExecuteTask and
                // its RemindersDBPath.
                var reminderDBLoadTask = new ZALRELIN.Device.iCloudBackup.Reminders.RemindersDBLoadTask(owner, loadKind, null, null);

                // The child is given all the remaining progress weight of this task.
                if (task.ExecuteTask(reminderDBLoadTask, task.RemainWeight)) {
                    // A missing file is only logged; gotReminders stays false, so the state ends
                    // as Error.
                    if (!File.Exists(reminderDBLoadTask.RemindersDBPath))
                    {
                        Loger.Error("<iCloud_Reminder> RemindersDBPath not Exists." + reminderDBLoadTask.RemindersDBPath);
                    }
                    else
                    {
                        var reminderDBFileInfo = new FileInfo(reminderDBLoadTask.RemindersDBPath);
                        owner.DBSize = reminderDBFileInfo.Length;
                        // The using block closes the database before the optional repair step
                        // below works on the same path.
                        using (var reminderDB = new ReminderDB(reminderDBLoadTask.RemindersDBPath, owner.Device.Version)) {
                            var reminderRecords = reminderDB.GetItems(false);
                            // A null result leaves gotReminders false and the state becomes Error.
                            if (reminderRecords != null)
                            {
                                foreach(BaseIOSReminderRecord record in reminderRecords)
                                {
                                    Reminder item = new Reminder(owner, record);
                                    this.ListAdd(item);
                                    // Each loaded item is marked unchanged, so freshly read
                                    // reminders do not appear as pending edits.
                                    item.AcceptChanges();
                                }

                                gotReminders = true;
                            }
                        }

                        //修复数据库
                        if (loadWay.IsInclude(MobileResLoadWay.Repair)) {
                            // Runs only when loadWay includes Repair; its result is not checked,
                            // so it does not affect gotReminders.
                            task.ExecuteTask(new ZALRELIN.Device.iCloudBackup.Reminders.ReminderDBRecoveryTask(owner, reminderDBLoadTask.RemindersDBPath));
                        }
                    }
               }           
            }
            if (gotReminders)
            {
                syncState = SyncState.Synchronized;
            }
            else
            {
                syncState = SyncState.Error;
            }
            // Accepts list-level changes after loading, whether or not the load succeeded.
            this.AcceptChanges();

            Loger.Info("<iCloud_Reminder> LoadReminders count:" + this.Count.ToString());
            return gotReminders;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userStat) {
            return Save(callback, null, userStat);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState) {
            throw new NotImplementedException();
        }

        private int ComparerByTime(Reminder a, Reminder b) {
            int ret = a.AddedTime.CompareTo(b.AddedTime);
            if (ret == 0)
                ret = a.Id.CompareTo(b.Id);

            return ret;
        }

        #region IMobileListSync 成员

        /// <summary>
        /// Backing field written by LoadReminders; the public setter can also overwrite it
        /// directly.
        /// </summary>
        private SyncState syncState;

        public SyncState SyncState {
            get { return syncState; }
            set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.Read; }
        }
        #endregion //IMobileListSync 成员

        public MobileSyncMethods SupportSyncMethods {
            get { return MobileSyncMethods.Add | MobileSyncMethods.Update; }
        }
    }

}
