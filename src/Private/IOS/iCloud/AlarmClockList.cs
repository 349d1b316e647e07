/*
 * Holds the alarms read from an iCloud backup. Load runs OnLoadWorker on an AsyncTask.
 * OnLoadWorker picks the alarm plist for the device's iOS version, finds the alarm database among
 * a fixed set of backup file ids, and fills the list from AlarmClockDB records while tracking the
 * highest id. Add gives a new alarm the next id after that maximum, and both Save overloads return
 * null.
 */
using System;
using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    class AlarmClockList : DataItemList<AlarmClock, IAlarmClock>, IAlarmClockList
    {
        AlarmClockManager owner;
        SyncState syncState = SyncState.NeverSynced;
        /// <summary>
        /// Holds the largest Id seen so far. Loaded records raise it and Add pre-increments it, so
        /// after loading ids 3 and 7 the next added alarm gets 8.
        /// </summary>
        int maxId;

        public AlarmClockList(AlarmClockManager owner)
        {
            this.owner = owner;
        }

        #region IAlarmClockList 成员

        public IAlarmClock Add(string label, int hour, int minutes, AlarmRepeats repeats, bool snooze, bool vibrate)
        {
            AlarmClock alarm = new AlarmClock(owner, label, hour, minutes, repeats, snooze, vibrate);
            Add(alarm);
            alarm.Id = ++maxId;

            return alarm;
        }

        public IAlarmClock Find(int id)
        {
            foreach (IAlarmClock item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(OnLoadWorker, true, callback, userState);
            task.Start();

            return task;
        }

        //Before load clear list
        bool OnLoadWorker(AsyncTask task, object userState)
        {
            Loger.Info("<iCloud_Alarm> OnLoadWorker.");
            syncState = SyncState.Synchronising;
            //清除列表
            ListClear();

            // On iOS 12 and later the alarms live in a different plist, so the major version
            // decides which path is checked and then passed to AlarmClockDB.
            string alarmClockPath = owner.Device.BackupDirectoryInfo.AlarmClockPlistFullPath;
            if (owner.Device.Version.Major >= 12)
            {
                alarmClockPath = owner.Device.BackupDirectoryInfo.AlarmClockPlistFullPath_IOS12;
            }
            if (!File.Exists(alarmClockPath))
            {
                Loger.Error("<iCloud_Alarm> path not Exists." + alarmClockPath);
                syncState = SyncState.SyncFailed;
                return false;
            }
            //database fileid in IOS7,8,9,10,11
            string dbPath = string.Empty;
            string[] alarmClockFileIds = new string[] { "10d00bb4c9eddd89f462d1d19a1e0b352870d738", "38a7bc2f8af43c0fbe14088e46608261a45868c0", "d17178b36c7ed04b7da6802ac579c9bb5edc4892", "40f85bf64e662a9fad385d4ae4c56352a2355443" };
            // Tries each candidate file id in order and keeps the first one that resolves to a
            // non-empty local path.
            foreach (var alarmClockid in alarmClockFileIds)
            {
                dbPath = owner.Device.BackupDirectoryInfo.GetBackupFilePath(alarmClockid);
                if (!string.IsNullOrEmpty(dbPath))
                {
                    break;
                }
            }
            AlarmClockDB alarmClockdb = new AlarmClockDB(alarmClockPath, dbPath, owner.Device.Version, false);
            // Publishes the database size through the manager's internal DBSize setter.
            owner.DBSize = alarmClockdb.GetDBSize();

            foreach (BaseAlarmClockRecord record in alarmClockdb.GetItems())
            {
                var item = new AlarmClock(owner, record);
                ListAdd(item);
                if (item.Id > maxId)
                {
                    maxId = item.Id;
                }

                item.AcceptChanges();
            }

            IncVersion();
            syncState = SyncState.IsSynced;
            Loger.Info("<iTunes_Alarm> OnLoadWorker count:" + this.Count.ToString());
            // Reaching this line always returns true; the only false result comes from the
            // missing-plist branch above.
            return syncState == SyncState.IsSynced;
        }

        #endregion
        #region IMobileWriteSync Members

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion


        #region IMobileSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadSave; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecoverAndCoexit; }
        }

        #endregion

    }
}
