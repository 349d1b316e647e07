using System;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Event of calendar.
    /// </summary>
    class CalendarEvent : ZALRELIN.Device.Base.BaseCalendarEvent<ZALRELIN.Device.Base.BaseCalendarEventRecord>, ICalendarEvent
    {
        #region Private Datas
        private CalendarManager owner;
        private CalendarReminderList reminders;
        private CalendarAtteneesList attendees;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarEvent"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="record">The record.</param>
        public CalendarEvent(CalendarManager owner, ZALRELIN.Device.Base.BaseCalendarEventRecord record)
            : base(record)
        {
            this.owner = owner;
            this.reminders = new CalendarReminderList();
            this.attendees = new CalendarAtteneesList() ;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarEvent"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CalendarEvent(CalendarManager owner)
        {
            this.owner = owner;
            this.reminders = new CalendarReminderList();
            this.attendees = new CalendarAtteneesList();
            this.Record.Id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        #region ICalendarEvent implementations
        /// <summary>
        /// Gets the reminders.
        /// </summary>
        /// <value>The reminders.</value>
        public ICalendarReminderList Reminders
        {
            get
            {
                return reminders;
            }
        }

        /// <summary>
        /// Gets the attendees.
        /// </summary>
        /// <value>The attendees.</value>
        public ICalendarAttendeeList Attendees
        {
            get
            {
                return attendees;
            }
        }

        #endregion
    }
}
