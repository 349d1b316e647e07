/*
 * Holds the CalendarManager's events and exposes them as an ICalendarEventList that supports
 * reading and deleting, with asynchronous sync only. Loading is handed back to the owning manager.
 */
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    class CalendarEventList : ZALRELIN.Device.Base.DataItemList<CalendarEvent, ICalendarEvent>, ICalendarEventList
    {
        SyncState syncState;
        CalendarManager owner;

        internal CalendarEventList(CalendarManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the list to its unloaded state: SyncState goes back to Unknown and all items are
        /// removed.
        /// </summary>
        internal void Reset()
        {
            syncState = ZALRELIN.Device.Base.SyncState.Unknown;
            ListClear();
        }

        void OnSaveItems(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                syncState = ZALRELIN.Device.Base.SyncState.Completed;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Async; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Read |MobileSyncSupports.Delete;
            }
        }

        #region ICalendarEventList implementations

        public ICalendarEvent Add()
        {
            // The CalendarEvent(owner) constructor gives the new event a random Id before it is
            // appended.
            CalendarEvent item = new CalendarEvent(owner);
            this.Add(item);
            return item;
        }

        ICalendarEvent ICalendarEventList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Linear scan that returns the first event with the given id, or null when none matches.
        /// The recovery task uses the null case to spot rows not yet loaded.
        /// </summary>
        public CalendarEvent Find(int id)
        {
            foreach (CalendarEvent item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion

        public ZALRELIN.Device.Base.IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }
    }
}
