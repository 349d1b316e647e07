/*
 * Scans the device's backup directory for browser SQLite records through IOSDBRecover, adds
 * qualifying items to the history list, and forwards scan progress. BrowserHistoryLoadDBTask runs
 * this task after parsing, so the Find check sees the parsed entries.
 */
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class BrowserHistoryDBRecoveryTask : AsyncTask
    {
        private BrowserHistoryManager owner;
        private string dbPath;

        public BrowserHistoryDBRecoveryTask(BrowserHistoryManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            // The scan starts from the backup directory's FullName. Its result is not checked, so
            // OnWork returns true.
            IOSDBRecover.Scan<DRSafariItem>(this.owner.Device.BackupDirectoryInfo.FullName, OnScanItem, IOSDBRecover.ScanType.SQLite, IOSDBRecover.ScanDBType.Browser);
            return true;
        }

        private void OnScanItem(DRSafariItem item, int percent)
        {
            if (item != null)
            {
                // An item is added when it is marked deleted, even if its RowID matches a parsed
                // entry, or when no entry has that RowID cast to int. For example, a deleted row
                // with RowID 5 is added next to a live entry with Id 5.
                if ((item.Deleted == true) || (this.owner.Histories.Find((int)item.RowID) == null))
                {
                    BaseBrowserHistoryRecord record = new BaseBrowserHistoryRecord();
                    item.Fill(record);
                    BrowserHistory history = new BrowserHistory(this.owner, record);
                    this.owner.Histories.ListAdd(history);
                    history.AcceptChanges();
                }
            }
            // Progress is reported on every callback, including callbacks with a null item.
            this.OnProgress(percent);
        }
    }
}
