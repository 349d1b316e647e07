using System;
using ZALRELIN.ComponentModel;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Attendee of Event.
    /// </summary>
    class CalendarAttendeeItem : DataItem<CalendarAttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarAttendeeItem"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        public CalendarAttendeeItem(string name, string email)
        {
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.name = name;
            this.Record.email = email;
        }

        #region ICalendarAttendeeItem implementations
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get
            {
                return base.Record.id;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return base.Record.name;
            }
            set
            {
                base.Record.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email
        {
            get
            {
                return base.Record.email;
            }
            set
            {
                base.Record.email = value;
            }
        }
        #endregion

        /// <summary>
        /// Record of this class
        /// </summary>
        public class AttendeeRecord : DataRecord
        {
            /// <summary>
            /// The id
            /// </summary>
            public int id;
            /// <summary>
            /// The name
            /// </summary>
            public string name;
            /// <summary>
            /// The email
            /// </summary>
            public string email;
        }
    }
}
