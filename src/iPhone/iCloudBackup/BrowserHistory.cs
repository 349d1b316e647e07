/*
 * Represents one browser history entry from an iCloud backup: it wraps a BaseBrowserHistoryRecord
 * and keeps its BrowserHistoryManager. An entry created from title, URL and time starts with a
 * visit count of 1. Save and both thumbnail operations throw NotImplementedException.
 */
using System;
using System.Drawing;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 浏览器历史项
    /// </summary>
    class BrowserHistory : BaseBrowserHistory<BaseBrowserHistoryRecord>, IBrowserHistory, IRWIntIdKeyDataItem
    {
        public BrowserHistory(BrowserHistoryManager owner, string title, string url, DateTime visitTime)
        {
            this.owner = owner;
            this.Record.title = title;
            this.Record.url = url;
            this.Record.visittime = visitTime;
            // A newly created entry counts as one visit at visitTime.
            this.Record.visitcount = 1;
        }
        internal BrowserHistory(BrowserHistoryManager owner, BaseBrowserHistoryRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        //所属的Manager
        private BrowserHistoryManager owner = null;

        #region IBrowserHistory Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Write-only explicit implementation that forwards to the base Id, so code holding only
        /// the IRWIntIdKeyDataItem view can assign ids.
        /// </summary>
        int IRWIntIdKeyDataItem.Id
        {
            set { base.Id = value; }
        }
    }
}
