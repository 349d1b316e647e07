/*
 * Reads every row of the browser history store at a given path into the manager's history list,
 * replacing what the list held. The reader is chosen by iOS major version, and both readers are
 * consumed through IBrowserHistoryDB.GetItems.
 */
using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iPhone.MobileData;

namespace ZALRELIN.Device.iCloudBackup
{

    class BrowserHistoryDBParseTask : AsyncTask
    {
        private BrowserHistoryManager owner;
        private string dbPath;

        public BrowserHistoryDBParseTask(BrowserHistoryManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        protected override bool OnWork(object workUserState)
        {
            return LoadBrowserHistoryDBInfo();
        }

        private bool LoadBrowserHistoryDBInfo()
        {
            bool ret = false;
            using (IBrowserHistoryDB dbHelper = GetBrowserHistoryDB(this.dbPath, this.owner.Device.Version, false))
            {
                ret = this.LoadBrowserHistories(dbHelper);
            }
            return ret;
        }

        /// <summary>
        /// Example: version 7.1 gets BrowserHistoryDB, and 6.1 gets BrowserHistoryPList. The method
        /// is static and public so other code can open the same reader; needCheckCreateDB is passed
        /// straight to it.
        /// </summary>
        public static IBrowserHistoryDB GetBrowserHistoryDB(string dbPath, Version iosVersion, bool needCheckCreateDB)
        {
            if (iosVersion.Major >= 7)
            {
                return new BrowserHistoryDB(dbPath, iosVersion, needCheckCreateDB);
            }
            else
            {
                return new BrowserHistoryPList(dbPath, iosVersion, needCheckCreateDB);
            }
        }

        private bool LoadBrowserHistories(IBrowserHistoryDB db)
        {
            // The list is cleared first, so earlier entries are replaced rather than merged. There
            // is no duplicate check, so repeated ids in the source all appear.
            this.owner.Histories.ListClear();
            foreach (BaseBrowserHistoryRecord record in db.GetItems())
            {
                BrowserHistory history = new BrowserHistory(this.owner, record);
                this.owner.Histories.ListAdd(history);
                history.AcceptChanges();
            }
            // Returns true whenever enumeration completes; reader exceptions propagate.
            return true;
        }
    }
}
