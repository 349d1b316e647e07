/*
 * Two background tasks fill a CalendarManager from an iOS backup. The parse task opens the
 * calendar database once and first reads calendars, skipping filtered ones and recording each kept
 * calendar by its database id. It then reads events, keeps only those whose calendar was kept, and
 * attaches each event's reminders as it goes. The recovery task scans the backup directory for
 * deleted calendar rows and adds each one not already present, reporting progress for every
 * scanned item. Each created item has AcceptChanges called after it is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    class CalendarDBParseTask : AsyncTask
    {
        #region Private Datas
        private CalendarManager owner;
        private string dbPath;
        private string filterName;
        private const string filter_external_id = "__HolidayCalendar__";
        private const string filter_accountType = "Subscribed Calendars";
        /// <summary>
        /// Maps a database calendar id to the Calendar built for it. LoadCalendar fills it and
        /// LoadEventList reads it, so it holds only calendars that passed the filter.
        /// </summary>
        private Dictionary<Int32, Calendar> existCalendars = new Dictionary<int, Calendar>();
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarDBParseTask"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="dbPath">The database path.</param>
        /// <param name="filterName">The calendar title to skip.</param>
        public CalendarDBParseTask(CalendarManager owner, String dbPath, String filterName = "")
        {
            this.owner = owner;
            this.dbPath = dbPath;
            this.filterName = filterName;
        }

        protected override bool OnWork(object workUserState)
        {
            return LoadCalendarDBInfo();
        }

        /// <summary>
        /// Loads the calendars and events from the database.
        /// </summary>
        private bool LoadCalendarDBInfo()
        {
            // The helper is disposed at the end of this block, so calendars, events and reminders
            // must all be read inside it. Calendars go first because LoadEventList needs
            // existCalendars filled.
            using (ZALRELIN.Device.Base.ICalendarDB dbHelper = new ZALRELIN.Device.Base.CalendarDB(owner.Device.Version, dbPath))
            {
                LoadCalendar(dbHelper);
                LoadEventList(dbHelper);
            }

            return true;
        }

        /// <summary>
        /// Loads the calendar.
        /// </summary>
        private bool LoadCalendar(ZALRELIN.Device.Base.ICalendarDB dbHelper)
        {
            foreach (BaseCalendarRecord calendarItem in dbHelper.GetCalendars())
            {
                bool addOrNot = true;
                // A calendar is kept only if all four tests hold: its title differs from
                // filterName, its external_id is not the holiday marker, its title is not null,
                // and its account type is not the subscribed-calendars one.
                addOrNot = !string.Equals(calendarItem.title, filterName) && !string.Equals(calendarItem.external_id, filter_external_id)
                    && calendarItem.title != null && !string.Equals(calendarItem.accountType, filter_accountType);
                if (addOrNot)
                {
                    Calendar calendar;
                    calendar = new Calendar(owner, calendarItem);
                    owner.Calendars.ListAdd(calendar);
                    calendar.AcceptChanges();

                    // Indexer assignment, so a repeated database id replaces the earlier entry
                    // instead of throwing.
                    existCalendars[calendarItem.id] = calendar;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the event list.
        /// </summary>
        private bool LoadEventList(ZALRELIN.Device.Base.ICalendarDB dbHelper)
        {
            foreach (ZALRELIN.Device.Base.BaseCalendarEventRecord eventItem in dbHelper.GetEvents())
            {
                // Events that belong to a filtered or unknown calendar are dropped here.
                if (existCalendars.ContainsKey(eventItem.CalendarId))
                {
                    CalendarEvent calendarEvent = new CalendarEvent(owner, eventItem);
                    owner.Events.Add(calendarEvent);

                    // Reminders are attached before AcceptChanges so they are part of the event's
                    // accepted state.
                    LoadReminderList(dbHelper, calendarEvent);
                    calendarEvent.AcceptChanges();
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the reminders list.
        /// </summary>
        /// <param name="dbHelper">The database helper.</param>
        /// <param name="eventItem">The event item.</param>
        private bool LoadReminderList(ZALRELIN.Device.Base.ICalendarDB dbHelper, CalendarEvent eventItem)
        {
            foreach (ZALRELIN.Device.Base.BaseReminderItemRecord reminderItem in dbHelper.GetEventReminders(eventItem.Id))
            {
                // The stored minutes value is negated, so a record holding 15 gives a reminder of
                // -15.
                CalendarReminderItem reminder = new CalendarReminderItem(0 - reminderItem.minutes);
                eventItem.Reminders.Add(reminder);
                reminder.AcceptChanges();
            }
            return true;
        }
    }

    class CalendarDBRecoveryTask : AsyncTask
    {
        #region Private Datas
        private CalendarManager owner;
        private string dbPath;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarDBRecoveryTask"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="dbPath">The database path.</param>
        public CalendarDBRecoveryTask(CalendarManager owner, String dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            // Only deleted rows are requested. Each one is handed to OnScanItem together with a
            // progress percentage.
            IOSDBRecover.Scan<DRCalendarEvent>(
                this.owner.Device.BackupDirectoryInfo.FullName
                , OnScanItem
                , IOSDBRecover.ScanType.DeleteItem
                , IOSDBRecover.ScanDBType.Calendar);
            return true;
        }

        /// <summary>
        /// Treats an event as already present when an existing event has the same title,
        /// description, start time and end time. Ids are not compared.
        /// </summary>
        private Boolean Find(BaseCalendarEventRecord item)
        {
            String title = item.Title;
            String description = item.Description;
            DateTime startTime = item.StartTime;
            DateTime endTime = item.EndTime;

            foreach (ICalendarEvent evt in owner.Events)
            {
                if (evt.Title == title && evt.Description == description
                    && evt.StartTime == startTime && evt.EndTime == endTime)
                {
                    return true;
                }
            }

            return false;
        }

        private void OnScanItem(DRCalendarEvent item, int percent)
        {
            if (item != null)
            {
                // An item is considered when it is flagged deleted or its row id matches no loaded
                // event. The content match in Find then keeps duplicates out.
                if (item.Deleted || owner.Events.Find((int)item.RowID) == null)
                {
                    BaseCalendarEventRecord record = new BaseCalendarEventRecord();
                    item.Fill(record);

                    if (!Find(record))
                    {
                        CalendarEvent itemEvent = new CalendarEvent(owner, record);
                        owner.Events.ListAdd(itemEvent);
                        itemEvent.AcceptChanges();
                    }
                }
            }

            // Progress is reported for every callback, including those with a null item.
            base.OnProgress(percent);
        }
    }
}
