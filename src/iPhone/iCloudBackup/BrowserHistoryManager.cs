/*
 * Owns the single BrowserHistoryList of an iCloud backup device and exposes that device to the
 * list and its load tasks, which read its version and backup paths.
 */
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class BrowserHistoryManager : IBrowserHistoryManager
    {
        public BrowserHistoryManager(iCloudDevice device)
        {
            this.device = device;
            // The list is built with this manager as its owner; both Histories properties return
            // this same instance.
            this.histories = new BrowserHistoryList(this);
        }

        private iCloudDevice device = null;
        
        private BrowserHistoryList histories = null;

        public BrowserHistoryList Histories
        {
            get { return this.histories; }
        }

        IBrowserHistoryList IBrowserHistoryManager.Histories
        {
            get { return this.histories; }
        }

        public iCloudDevice Device
        {
            get { return this.device; }
        }
    }
}
