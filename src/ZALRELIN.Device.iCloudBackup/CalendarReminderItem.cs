using System;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Remind time of Event.
    /// </summary>
    class CalendarReminderItem : ZALRELIN.Device.Base.BaseReminderItem<ZALRELIN.Device.Base.BaseReminderItemRecord>, IMobileAssignable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarReminderItem"/> class.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        public CalendarReminderItem(long minutes)
        {
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.minutes = minutes;
        }

        /// <summary>
        /// Assigns the specified SRC.
        /// </summary>
        /// <param name="src">The source.</param>
        public void Assign(object src)
        {
            ICalendarReminderItem itemSrc = src as ICalendarReminderItem;
            if (itemSrc != null)
            {

                this.Minutes = itemSrc.Minutes;
            }
        }
    }
}
