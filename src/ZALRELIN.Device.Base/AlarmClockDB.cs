using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The days an alarm repeats on (the bits of daySetting / MTAlarmRepeatSchedule).
    /// </summary>
    [Flags]
    public enum AlarmRepeats
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }

    public interface IAlarmClock
    {
        int Id { get; }
    }

    public interface IAlarmClockList : IMobileReadSync
    {
    }

    public interface IAlarmClockManager
    {
        IAlarmClockList Alarms { get; }
    }

    public class BaseAlarmClockRecord : DataRecord
    {
        public int id;
        public string label;
        public int hour;
        public int minutes;
        public AlarmRepeats repeat;
        public bool snooze;
        public bool vibrate;
    }

    public class BaseAlarmClockItem<TRecord> : DataItem<TRecord>, IAlarmClock
        where TRecord : BaseAlarmClockRecord, new()
    {
        public BaseAlarmClockItem(string label, int hour, int minutes, AlarmRepeats repeat, bool snooze, bool vibrate)
        {
            this.Record.label = label;
            this.Record.hour = hour;
            this.Record.minutes = minutes;
            this.Record.repeat = repeat;
            this.Record.snooze = snooze;
            this.Record.vibrate = vibrate;
        }

        public BaseAlarmClockItem(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return this.Record.id; }
            set { this.Record.id = value; }
        }

        public string Label
        {
            get { return this.Record.label; }
        }

        public int Hour
        {
            get { return this.Record.hour; }
        }

        public int Minutes
        {
            get { return this.Record.minutes; }
        }

        public AlarmRepeats Repeat
        {
            get { return this.Record.repeat; }
        }

        public bool Snooze
        {
            get { return this.Record.snooze; }
        }
    }

    /// <summary>
    /// Reads the Clock alarms: the "Alarms" of com.apple.mobiletimer.plist, or from iOS 12 the
    /// MTAlarms/MTAlarms of com.apple.mobiletimerd.plist. The alarm database is only counted in the size.
    /// </summary>
    public class AlarmClockDB
    {
        private string plistPath;
        private string dbPath;
        private Version version;

        public AlarmClockDB(string plistPath, string dbPath, Version version, bool readOnly)
        {
            this.plistPath = plistPath;
            this.dbPath = dbPath;
            this.version = version;
        }

        public List<BaseAlarmClockRecord> GetItems()
        {
            bool iOS12 = this.version.Major >= 12;
            NSDictionary root = NSDictionary.FromFile(this.plistPath);
            NSArray alarms = iOS12 ? root.TryGetValue("MTAlarms", new NSDictionary()).TryGetArray("MTAlarms", new NSArray()) : root.TryGetArray("Alarms", new NSArray());
            List<BaseAlarmClockRecord> items = new List<BaseAlarmClockRecord>();
            foreach (NSDictionary item in alarms)
            {
                NSDictionary alarm = iOS12 ? item.TryGetValue("$MTAlarm", item) : item;
                BaseAlarmClockRecord record = new BaseAlarmClockRecord();
                record.id = items.Count + 1;
                record.label = alarm.TryGetString(iOS12 ? "MTAlarmTitle" : "title");
                record.hour = alarm.TryGetValue(iOS12 ? "MTAlarmHour" : "hour", 0);
                record.minutes = alarm.TryGetValue(iOS12 ? "MTAlarmMinute" : "minute", 0);
                record.repeat = (AlarmRepeats)alarm.TryGetValue(iOS12 ? "MTAlarmRepeatSchedule" : "daySetting", 0);
                record.snooze = alarm.TryGetValue(iOS12 ? "MTAlarmAllowsSnooze" : "allowsSnooze", false);
                items.Add(record);
            }
            return items;
        }

        /// <summary>
        /// The size of the alarm plist and database.
        /// </summary>
        public long GetDBSize()
        {
            long size = 0;
            foreach (string path in new string[] { this.plistPath, this.dbPath })
            {
                if (File.Exists(path))
                {
                    size += new FileInfo(path).Length;
                }
            }
            return size;
        }
    }
}
