using System.Collections.Generic;
using ZALRELIN.Device.Base;
using ZALRELIN.ComponentModel;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// List of <see cref="CalendarAttendeeItem"/>s.
    /// </summary>
    class CalendarAtteneesList : ZALRELIN.Device.Base.DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
    {
        #region ICalendarAttendeeList implementations
        /// <summary>
        /// Adds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        public ICalendarAttendeeItem Add(string name, string email)
        {
            CalendarAttendeeItem item = new CalendarAttendeeItem(name, email);
            this.Add(item);
            return item;
        }

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Finds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public new CalendarAttendeeItem Find(int id)
        {
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }
        #endregion
    }
}
