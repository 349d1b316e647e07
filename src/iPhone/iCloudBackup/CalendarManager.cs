/*
 * Loads the calendars and calendar events from the calendar database of an iCloud backup. Load
 * starts OnLoadWorker as a low-priority task. The worker clears both lists, records the database
 * file size, and runs CalendarDBParseTask with a calendar name that depends on the platform. When
 * requested, it then runs CalendarDBRecoveryTask and sets SyncState from the parse result.
 * SyncVersion adds the versions of the two lists.
 */
using System;
using ZALRELIN.Device.Base;
using System.IO;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.iPhone.MobileData;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 日历管理器
    /// </summary>
    class CalendarManager : ICalendarManager, IMobileResManager,IMobileSync, IMobileReadSync, IMobileWriteSync, IMobileResDBSize,IMobileWayReadSync
    {
        /// <summary>
        /// Byte length of the calendar database, set only when the file exists at load time;
        /// otherwise it keeps its previous value.
        /// </summary>
        private long dbSize;
        public CalendarManager(iCloudDevice device)
        {
            this.Device = device;
            // Both lists are created with this manager as their owner before any load. The
            // explicit ICalendarManager properties return these same instances.
            this.Calendars = new CalendarList(this);
            this.Events = new CalendarEventList(this);
        }

        //日历事件
        public CalendarEventList Events
        {
            get;
            private set;
        }

        //日历
        public CalendarList Calendars
        {
            get;
            private set;
        }

        ICalendarList ICalendarManager.Calendars
        {
            get { return this.Calendars; }
        }

        ICalendarEventList ICalendarManager.Events
        {
            get { return this.Events; }
        }

        //所属设备
        public iCloudDevice Device
        {
            get;
            private set;
        }

        public SyncState SyncState
        {
            get;
            private set;
        }

        /// <summary>
        /// Sum of the event and calendar list versions; for example, 3 and 2 give 5.
        /// </summary>
        public int SyncVersion
        {
            get { return this.Events.SyncVersion + this.Calendars.SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Async | MobileSyncSupports.Sync; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return this.Load(MobileResLoadWay.Normal, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return this.GetLoadTask(SyncLoadKind.App, loadWay, completed, userState).Start(ExpectTaskState.LowPriority);
        }

        public AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            // Returns an unstarted task that passes loadKind and loadWay to OnLoadWorker; Load
            // starts it at low priority.
            return AsyncTask.NewTask(string.Empty, this.OnLoadWorker, loadKind, loadWay, completed, userState);
        }

        /// <summary>
        /// 日历加载DB
        /// </summary>
        /// <param name="task">外部任务</param>
        /// <param name="loadKind">加载类型</param>
        /// <param name="loadWay">加载方式</param>
        /// <returns>是否成功</returns>
        private bool OnLoadWorker(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            ZALRELIN.Common.Loger.Info("<iCloud_Calender> OnLoadWorker ");
            this.SyncState = SyncState.Loading;
            bool result = false;
            //清除原有数据
            this.Calendars.ListClear();
            this.Events.ListClear();
            string dbPath = this.Device.BackupDirectoryInfo.CalendarDBFullPath;
            // A missing file is only logged. Unlike the bookmark loader, this loader still runs
            // the parse task with the path, and the parse result decides the state.
            if (!File.Exists(dbPath))
            {
                Loger.Error("<iCloud_Calender> CalendarDBFullPath not Exists."+dbPath);
            }
            else
            {
                var fileInfo = new FileInfo(dbPath);
                this.dbSize = fileInfo.Length;
            }
            // On Android a fixed calendar name is passed to the parse task; on other platforms an
            // empty name is passed.
            CalendarDBParseTask calendarDBparseTask;

            //带有调休事件的假期
            if (OSUtils.IsAndroid)
            {//android版本选择的节假日，没有调休，没有重复的纪念日名称。
                calendarDBparseTask = new CalendarDBParseTask(this, dbPath, "中国节假日");
            }
            else
            {
                 calendarDBparseTask = new CalendarDBParseTask(this, dbPath, "");
            }
            result = task.ExecuteTask(calendarDBparseTask);
            // The result of the recovery task is not checked.
            if (loadWay.IsInclude(MobileResLoadWay.AndRecovery))
            {
                //从DB中恢复
                task.ExecuteTask(new CalendarDBRecoveryTask(this, dbPath));
            }
            
            // Both lists accept changes after parse and recovery, whatever the result.
            this.Calendars.AcceptChanges();
            this.Events.AcceptChanges();
            if (result)
                this.SyncState = SyncState.Loaded;
              else
                this.SyncState = SyncState.Error;
            ZALRELIN.Common.Loger.Info("<iCloud_Calender> OnLoadWorker Calendars.Count:"+this.Calendars.Count+",Events.Count:"+this.Events.Count);
            return result;
        }
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {            
            return null;
        }

        /// <summary>
        /// On success it empties both lists and marks the manager Loaded; otherwise it marks Error
        /// and leaves the lists unchanged.
        /// </summary>
        private void Clear(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
            {
                this.Calendars.ListClear();
                this.Events.ListClear();
                this.SyncState = SyncState.Loaded;
            }
            else
            {
                this.SyncState = SyncState.Error;
            }
        }


        
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Clear; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// On success it accepts changes on both lists; on failure their pending state is left as
        /// it is.
        /// </summary>
        private void SaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
            {
                this.Calendars.AcceptChanges();
                this.Events.AcceptChanges();
            }
        }
        public long DBSize
        {
            get { return this.dbSize; }
            // The internal setter lets code in this assembly replace the recorded size.
            internal set { this.dbSize = value; }
        }
    }
}
