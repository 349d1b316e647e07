using System;

namespace ZALRELIN.Device.Base
{
    public interface ICalendarManager
    {
        ICalendarList Calendars { get; }
        ICalendarEventList Events { get; }
    }

    public interface ICalendarList
    {
    }

    public interface ICalendar : IIntIdKeyDataItem, IRenamableTitledObject
    {
    }

    public interface ICalendarEventList
    {
        ICalendarEvent Find(int id);
    }

    public interface ICalendarEvent
    {
        string Title { get; }
        string Description { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
    }

    public interface ICalendarReminderList
    {
        void Add(ICalendarReminderItem item);
        ICalendarReminderItem Find(int id);
    }

    /// <summary>
    /// An alarm of an event, in minutes before its start.
    /// </summary>
    public interface ICalendarReminderItem
    {
        long Minutes { get; }
    }

    public interface ICalendarAttendeeList
    {
        ICalendarAttendeeItem Find(int id);
    }

    public interface ICalendarAttendeeItem
    {
    }

    /// <summary>
    /// A row of the Calendar table (with the name of its store).
    /// </summary>
    public class BaseCalendarRecord : DataRecord
    {
        public int id;
        public string title;
        public string external_id;
        public string accountType;
    }

    /// <summary>
    /// An event row of the CalendarItem table.
    /// </summary>
    public class BaseCalendarEventRecord : DataRecord
    {
        public int Id;
        public int CalendarId;
        public string Title;
        public string Description;
        public DateTime StartTime;
        public DateTime EndTime;
    }

    /// <summary>
    /// A row of the Alarm table: minutes from the start of the event (negative: before).
    /// </summary>
    public class BaseReminderItemRecord : DataRecord
    {
        public int id;
        public long minutes;
    }

    public class BaseCalendar<TRecord> : DataItem<TRecord>, IIntIdKeyDataItem, IRenamableTitledObject
        where TRecord : BaseCalendarRecord, new()
    {
        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }
    }

    public class BaseCalendarEvent<TRecord> : DataItem<TRecord>
        where TRecord : BaseCalendarEventRecord, new()
    {
        public BaseCalendarEvent()
        {
        }

        public BaseCalendarEvent(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return this.Record.Id; }
        }

        public string Title
        {
            get { return this.Record.Title; }
        }

        public string Description
        {
            get { return this.Record.Description; }
        }

        public DateTime StartTime
        {
            get { return this.Record.StartTime; }
        }

        public DateTime EndTime
        {
            get { return this.Record.EndTime; }
        }
    }

    public class BaseReminderItem<TRecord> : DataItem<TRecord>, ICalendarReminderItem
        where TRecord : BaseReminderItemRecord, new()
    {
        public int Id
        {
            get { return this.Record.id; }
        }

        public long Minutes
        {
            get { return this.Record.minutes; }
            set { this.Record.minutes = value; }
        }
    }
}
