/*
 * Chains the browser history load steps as subtasks. It locates the database file, parses it into
 * the owner's list, and, if the load way includes AndRecovery, runs the recovery scan. Progress
 * weight is split 0.95 to locating and 0.05 to parsing; recovery gets whatever weight remains.
 */
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class BrowserHistoryLoadDBTask : AsyncTask
    {
        private BrowserHistoryManager owner;
        private SyncLoadKind loadKind;
        private MobileResLoadWay loadWay;
        public BrowserHistoryLoadDBTask(BrowserHistoryManager owner, SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadKind = loadKind;
            this.loadWay = loadWay;
        }
        protected override bool OnWork(object workUserState)
        {
            // The parent's start time is handed to the locate task.
            BrowserHistoryDownloadDBTask downloadTask = new BrowserHistoryDownloadDBTask(this.owner, this.loadKind, this.ParentTaskStartTime, null, null);
            bool result = this.ExecuteTask(downloadTask, 0.95);
            // The step count advances between locating and parsing, even when locating failed.
            this.IncStep();
            if (result)
            {
                result = this.ExecuteTask(new BrowserHistoryDBParseTask(this.owner, downloadTask.BrowserHistoryDBPath), 0.05);
                if (loadWay.IsInclude(MobileResLoadWay.AndRecovery))
                {
                    this.ExecuteTask(new BrowserHistoryDBRecoveryTask(this.owner, downloadTask.BrowserHistoryDBPath), this.RemainWeight);
                }
            }
            // The result of recovery is ignored; the overall result is the parse result combined
            // with the base OnWork.
            return result && base.OnWork(workUserState);
        }
    }
}
