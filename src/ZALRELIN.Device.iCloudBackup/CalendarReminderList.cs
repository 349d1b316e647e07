using System.Collections.Generic;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// List of <see cref="CalendarReminderItem"/>s
    /// </summary>
    class CalendarReminderList : ZALRELIN.Device.Base.DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList
    {
        #region ICalendarReminderList implementations
        /// <summary>
        /// Adds the specified minutes.
        /// </summary>
        /// <param name="minutes">The minutes.</param>
        /// <returns></returns>
        public ICalendarReminderItem Add(long minutes)
        {
            CalendarReminderItem item = new CalendarReminderItem(minutes);
            base.Add(item);
            return item;
        }

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Finds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public new CalendarReminderItem Find(int id)
        {
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion
    }
}
