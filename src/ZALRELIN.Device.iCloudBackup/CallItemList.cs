/*
 * Loads call history from an iOS backup into a read-only list of call items. A load first makes
 * sure contacts are loaded, then clears the list and picks the call-history database path by iOS
 * major version. It adds every existing record and, when the load way includes deleted items, also
 * adds recovered rows that match no item already in the list. The result of reading the existing
 * records decides whether SyncState becomes Completed or Failed.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 通话记录列表
    /// </summary>
    class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
    {
        CallLogManager owner;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CallItemList"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CallItemList(CallLogManager owner)
        {
            this.owner = owner;
        }
        #endregion

        #region ICallItemList implementations
        /// <summary>
        /// Finds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public ICallItem Find(int id)
        {
            foreach (ICallItem item in this)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }
        #endregion

        #region CallItemList私有方法
        /// <summary>
        /// Called when [load way];
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="loadWay">The way.</param>
        protected override bool OnWayLoad(AsyncTask task, MobileResLoadWay loadWay)
        {
            // Contacts are loaded first, as a child of this task, when the contact manager has not
            // loaded yet.
            owner.Device.ContactManager.EnsureLoad(task);

            // Clearing before loading keeps a repeated load from duplicating items.
            base.ListClear();
            bool ret = LoadCalllog(loadWay);
            AcceptChanges();
            // A missing database file yields false and so Failed. The deleted-item scan does not
            // affect this state.
            base.SyncState = ret ? ZALRELIN.Device.Base.SyncState.Completed : ZALRELIN.Device.Base.SyncState.Failed;

            return ret;
        }

        private bool LoadCalllog(MobileResLoadWay loadWay)
        {
            string calllogDBPath;
            // A major version below 8 uses the older database path. For example, 7.1 reads
            // CalllogDBFullPath and 8.0 reads CalllogDBFullPath_iOS8.
            if (this.owner.Device.Version.Major < 8)
            {
                calllogDBPath = this.owner.Device.BackupDirectoryInfo.CalllogDBFullPath;
            }
            else
            {
                calllogDBPath = this.owner.Device.BackupDirectoryInfo.CalllogDBFullPath_iOS8;
            }

            if (!System.IO.File.Exists(calllogDBPath))
            {
                ZALRELIN.Common.Loger.Error("<iCloud_CallLog> OnLoad CalllogDB not Exists." + calllogDBPath);
            }
            else
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(calllogDBPath);
                // The database file size in bytes is recorded on the owner before any record is
                // read.
                this.owner.DBSize = fi.Length;
                bool ret = LoadExists(calllogDBPath);

                if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.Deleted))
                {
                    LoadDeleted(calllogDBPath);
                }
                return ret;
            }

            return false;
        }

        /// <summary>
        /// Content match using CallItem.Equal, so a recovered row equal to a loaded call is not
        /// added twice.
        /// </summary>
        private Boolean Find(BaseCalllogRecord newRecord)
        {
            foreach (CallItem item in this)
            {
                if (item.Equal(newRecord))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnCallHistory(DRCallHistory item, int percent)
        {
            if (item != null)
            {
                // The cast RowID is checked against item ids through Find(int). A row passes when
                // it is marked deleted or matches no loaded id, and Find(record) then filters out
                // equal content.
                if (item.Deleted || Find((int)item.RowID) == null)
                {
                    BaseCalllogRecord record = new BaseCalllogRecord();
                    item.Fill(record);

                    if (!Find(record))
                    {
                        CallItem callItem = new CallItem(owner, record);
                        base.ListAdd(callItem);
                        callItem.AcceptChanges();
                    }
                }
            }
        }

        private bool LoadExists(string dbPath)
        {
            using (ICallLogDB dbhelper = CallLogDB.GetDB(this.owner.Device.Version, dbPath))
            {
                IEnumerable<BaseCalllogRecord> callLogItems = dbhelper.GetItems();
                foreach (BaseCalllogRecord record in callLogItems)
                {
                    CallItem callItem = new CallItem(owner, record);
                    base.ListAdd(callItem);
                    callItem.AcceptChanges();
                }
            }
            return true;
        }

        private bool LoadDeleted(string calllogDBPath)
        {
            // Both existing and deleted rows are requested from the scan, and each one is passed
            // to OnCallHistory.
            IOSDBRecover.Scan<DRCallHistory>(this.owner.Device.BackupDirectoryInfo.FullName, OnCallHistory, IOSDBRecover.ScanType.ExistItem | IOSDBRecover.ScanType.DeleteItem, IOSDBRecover.ScanDBType.CallHistory);

            return true;
        }

        #endregion

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Async | MobileSyncMethods.Sync; }
        }
    }
}
