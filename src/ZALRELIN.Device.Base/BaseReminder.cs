using System;

namespace ZALRELIN.Device.Base
{
    public interface IReminderManager
    {
        IReminderList Reminders { get; }
    }

    public interface IReminderList
    {
    }

    /// <summary>
    /// An item of the Reminders app.
    /// </summary>
    public interface IReminder : IRenamableTitledObject, ITimeObject
    {
        int Id { get; }
        string Description { get; }
        DateTime DueTime { get; }
        int Priority { get; }
        string List { get; }
        string Location { get; }
        string LocationTitle { get; }
        int Repeat { get; }
        int RepeatInterval { get; }
        int RepeatWeekOfMonth { get; }
        int RepeatWeekDay { get; }
        int RepeatDays { get; }
        DateTime EndRepeatTime { get; }
    }

    public class BaseReminderRecord : DataRecord
    {
        public int id;
        public string title;
        public string description;
        public DateTime addedTime;
        public DateTime modifiedTime;
        public DateTime dueTime;
        public int priority;
        /// <summary>The name of the list that holds the item.</summary>
        public string list;
        public bool completed;
    }

    /// <summary>
    /// A reminder row of an iOS database.
    /// </summary>
    public class BaseIOSReminderRecord : BaseReminderRecord
    {
    }

    public class BaseReminder<TRecord> : DataItem<TRecord>, IReminder
        where TRecord : BaseReminderRecord, new()
    {
        public BaseReminder()
        {
        }

        public BaseReminder(TRecord record)
            : base(record)
        {
        }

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

        public string Description
        {
            get { return this.Record.description; }
            set { this.Record.description = value; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.addedTime; }
            set { this.Record.addedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.modifiedTime; }
            set { this.Record.modifiedTime = value; }
        }

        public DateTime DueTime
        {
            get { return this.Record.dueTime; }
            set { this.Record.dueTime = value; }
        }

        public int Priority
        {
            get { return this.Record.priority; }
            set { this.Record.priority = value; }
        }

        public string List
        {
            get { return this.Record.list; }
            set { this.Record.list = value; }
        }

        public bool Completed
        {
            get { return this.Record.completed; }
        }

        public string Location { get; set; }

        public string LocationTitle { get; set; }

        public int Repeat { get; set; }

        public int RepeatInterval { get; set; }

        public int RepeatWeekOfMonth { get; set; }

        public int RepeatWeekDay { get; set; }

        public int RepeatDays { get; set; }

        public DateTime EndRepeatTime { get; set; }
    }
}
