/*
 * Loads Viber call logs and message statistics from the backup's Viber database into memory.
 * LoadViberCallListTask fills a call log list under the list's own lock by reading every call log.
 * When asked, it also runs ViberDBCallRecoveryTask, which scans the database's folder for deleted
 * calls and adds those not already listed. LoadViberStatTask only reads the message count into a
 * thread list's statistics item. Both decide success by whether the database exists, and recovery
 * never changes that outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Common;
using ZALRELIN.ToolBoxCollection;
using ZALRELIN.Device.Recovery.DataEntityReercovery;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup.Viber
{
    /// <summary>表示将Viber通话记录加载到内存的异步任务。</summary>
    internal class LoadViberCallListTask : AsyncTask
    {
        /// <summary>通话记录列表。</summary>
        private ViberCallLogList owner;
        /// <summary>
        /// Flags checked for LoadDeletedData.
        /// </summary>
        MobileResLoadWay loadWay;

        /// <summary>初始化<see cref="LoadViberCallListTask"/>类的新实例。</summary>
        public LoadViberCallListTask(ViberCallLogList owner,MobileResLoadWay loadWay, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
            this.loadWay = loadWay;
        }

        /// <summary>执行任务的工作。</summary>
        protected override bool OnWork(object userstate)
        {
            owner.SyncState = SyncState.Loading;
            bool result = false;
            // The list's own SyncRoot guards the clear, the load and the additions made by
            // recovery.
            lock (owner.SyncRoot)
            {
                owner.ListClear();
                string dbpath = owner.Owner.Device.BackupDirectoryInfo.ViberDBFullPath;

                // Holds back 0.1 of the remaining weight for the recovery step.
                result = LoadViber(dbpath, base.RemainWeight - 0.1);
                // Recovery runs even when the normal load failed, and its result is not used.
                if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.LoadDeletedData))
                {
                    LoadDeleted(dbpath, base.RemainWeight);
                }
                if (result)
                {
                    owner.SyncState = SyncState.Synced;
                }
                else
                {
                    owner.SyncState = SyncState.NotSynced;
                }
            }
            // base.OnWork runs only after a successful load.
            return result && base.OnWork(userstate);
        }

        /// <summary>加载viber通话记录。</summary>
        private bool LoadViber(string dbPath, double stepWeight)
        {
            bool success = false;
            using (ViberDB db = new ViberDB(owner.Owner.Device.BackupDirectoryInfo, dbPath, string.Empty, false))
            {
                if (db.Exists)
                {
                    int count = db.GetCalllogCount();
                    base.OnStepChanged(0.05 * stepWeight);
                    // Unlike the thread loaders, this subtracts a fixed 0.1 rather than a share of
                    // the weight. With stepWeight 0.9 and 40 calls, each call reports 0.8/40 =
                    // 0.02.
                    stepWeight -= 0.1;
                    // With no call logs the default 0.01 is kept and the loop does not run.
                    double step = 0.01;
                    if (count > 0)
                    {
                        step = stepWeight / count;
                    }

                    IEnumerable<BaseViberCallLog> records = db.GetCallLogs();
                    foreach (BaseViberCallLog record in records)
                    {
                        ViberCallItem callItem = new ViberCallItem(owner.Owner, record);
                        owner.ListAdd(callItem);
                        callItem.AcceptChanges();

                        base.OnStepChanged(step);
                    }
                    success = true;
                }
            }
            return success;
        }

        /// <summary>载恢复数据</summary>
        private bool LoadDeleted(string rootPath, double weight)
        {
            AsyncTask task = new ViberDBCallRecoveryTask(owner, rootPath);

            return ExecuteTask(task, weight);
        }
    }

    /// <summary>
    /// Scans the folder of the Viber database for deleted call records and appends each one not
    /// already in the list, passing the scan's percentage on as progress.
    /// </summary>
    internal sealed class ViberDBCallRecoveryTask : AsyncTask
    {
        private ViberCallLogList owner;
        private string dbPath;
        public ViberDBCallRecoveryTask(ViberCallLogList owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        protected override bool OnWork(object workUserState)
        {
            iCloudDevice device = this.owner.Owner.Device;
            try
            {
                // The scan covers the directory, not the single file. Errors are logged, and the
                // task still returns true.
                AppRecover.Scan<DRViberCall>(Path.GetDirectoryName(dbPath), new AppRecover.ScanItemCallBack<DRViberCall>(OnCallback), AppRecover.ScanType.Deleted, AppRecover.ScanDBType.ViberChat_Calllog);
            }
            catch (Exception e)
            {
                Loger.Error("Load deleted msg error:", e);
            }
            return true;
        }

        /// <summary>
        /// A recovered call matches an existing item when number, time and duration, with seconds
        /// turned into a TimeSpan, all match. A call without a contact never matches, so it is
        /// always added.
        /// </summary>
        private bool Find(DRViberCall call)
        {
            if (call.Contact != null)
            {
                string number = (string)call.Contact.Number;
                DateTime time = (DateTime)call.Date;
                TimeSpan duration = TimeSpan.FromSeconds(call.Duration);
                foreach (ViberCallItem item in this.owner)
                {
                    if (item.Number == number && item.Time == time && item.Duration == duration)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void OnCallback(DRViberCall call, int percent)
        {
            // Null callbacks and duplicates add nothing, but progress is still reported for them.
            if (call != null && !Find(call))
            {
                // The recovered call fills a fresh record, so its item is built the same way as
                // one loaded from the database.
                BaseViberCallLog record = new BaseViberCallLog();
                call.Fill(record);

                ViberCallItem item = new ViberCallItem(owner.Owner, record);
                owner.ListAdd(item);
                item.AcceptChanges();
            }

            base.OnProgress(percent);
        }
    }

    /// <summary>
    /// 表示将Viber统计信息加载到内存的异步任务。
    /// </summary>
    internal class LoadViberStatTask : AsyncTask
    {
        /// <summary>会话列表类。</summary>
        private ViberThreadList owner;
        private bool forceReload;

        /// <summary>初始化<see cref="LoadViberStatTask"/>类的新实例。</summary>
        public LoadViberStatTask(ViberThreadList owner, bool forceReload,
            SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
            this.forceReload = forceReload;
        }

        /// <summary>执行任务的工作。</summary>
        protected override bool OnWork(object userstate)
        {
            // The whole remaining weight goes to the single count step.
            return LoadViberCount(owner.Owner.Device.BackupDirectoryInfo.ViberDBFullPath, base.RemainWeight);
        }

        /// <summary>加载Viber消息数量。</summary>
        private bool LoadViberCount(string dbpath, double stepWeight)
        {
            bool success = false;
            using (ViberDB db = new ViberDB(owner.Owner.Device.BackupDirectoryInfo, dbpath, string.Empty, false))
            {
                if (db.Exists)
                {
                    // Only the message count is read and no threads are loaded; success just means
                    // the database exists.
                    int msgCount = db.GetMsgCount();
                    StatItem statItem = owner.StatItem;
                    statItem.Count = msgCount;
                    statItem.IsDirtied = false;
                    base.OnStepChanged(stepWeight);
                    success = true;
                }

            }
            return success;
        }
    }
}
