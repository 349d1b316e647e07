using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Base
{
    public interface ICalendarDB : IDisposable
    {
        List<BaseCalendarRecord> GetCalendars();
        List<BaseCalendarEventRecord> GetEvents();
        List<BaseReminderItemRecord> GetEventReminders(int eventId);
    }

    /// <summary>
    /// Reads Calendar.sqlitedb (HomeDomain, Library/Calendar/Calendar.sqlitedb).
    /// </summary>
    public class CalendarDB : ICalendarDB
    {
        private SQLiteConnection connection;
        private string dbPath;

        public CalendarDB(Version version, string dbPath)
        {
            this.dbPath = dbPath;
            this.connection = Open(dbPath);
        }

        public CalendarDB(IIOSBackupStorage backupInfo)
        {
            this.dbPath = backupInfo.GetBackupFile("2041457d5fe04d39d0ab481178355df6781e6858").FullName;
            if (Exists)
            {
                this.connection = Open(dbPath);
            }
        }

        public bool Exists
        {
            get { return System.IO.File.Exists(dbPath); }
        }

        public int GetEventCount()
        {
            using (SQLiteCommand command = new SQLiteCommand("SELECT count(*) FROM CalendarItem WHERE entity_type = 2", this.connection))
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        internal static SQLiteConnection Open(string dbPath)
        {
            SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbPath + ";Read Only=True;FailIfMissing=True");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Seconds since 2001-01-01 UTC as local time (NULL: DateTime.MinValue).
        /// </summary>
        internal static DateTime ToTime(object seconds)
        {
            if (seconds == null || seconds is DBNull)
            {
                return DateTime.MinValue;
            }
            return DateTimeUtils.DateTimeFrom2001(Convert.ToDouble(seconds));
        }

        public List<BaseCalendarRecord> GetCalendars()
        {
            List<BaseCalendarRecord> items = new List<BaseCalendarRecord>();
            using (SQLiteCommand command = new SQLiteCommand("SELECT Calendar.ROWID, Calendar.title, Calendar.external_id, Store.name FROM Calendar LEFT JOIN Store ON Calendar.store_id = Store.ROWID", this.connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    BaseCalendarRecord record = new BaseCalendarRecord();
                    record.id = reader.GetInt32(0);
                    record.title = reader[1] as string;
                    record.external_id = reader[2] as string;
                    record.accountType = reader[3] as string;
                    items.Add(record);
                }
            }
            return items;
        }

        /// <summary>
        /// The events (entity_type 2; 3 are reminders).
        /// </summary>
        public List<BaseCalendarEventRecord> GetEvents()
        {
            List<BaseCalendarEventRecord> items = new List<BaseCalendarEventRecord>();
            using (SQLiteCommand command = new SQLiteCommand("SELECT ROWID, calendar_id, summary, description, CAST(start_date AS REAL), CAST(end_date AS REAL) FROM CalendarItem WHERE entity_type = 2", this.connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    BaseCalendarEventRecord record = new BaseCalendarEventRecord();
                    record.Id = reader.GetInt32(0);
                    record.CalendarId = reader[1] is DBNull ? 0 : Convert.ToInt32(reader[1]);
                    record.Title = reader[2] as string;
                    record.Description = reader[3] as string;
                    record.StartTime = ToTime(reader[4]);
                    record.EndTime = ToTime(reader[5]);
                    items.Add(record);
                }
            }
            return items;
        }

        /// <summary>
        /// The alarms of an event; trigger_interval is in seconds from its start.
        /// </summary>
        public List<BaseReminderItemRecord> GetEventReminders(int eventId)
        {
            List<BaseReminderItemRecord> items = new List<BaseReminderItemRecord>();
            using (SQLiteCommand command = new SQLiteCommand("SELECT ROWID, trigger_interval FROM Alarm WHERE calendaritem_owner_id = @id", this.connection))
            {
                command.Parameters.AddWithValue("@id", eventId);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        BaseReminderItemRecord record = new BaseReminderItemRecord();
                        record.id = reader.GetInt32(0);
                        record.minutes = reader[1] is DBNull ? 0 : reader.GetInt64(1) / 60;
                        items.Add(record);
                    }
                }
            }
            return items;
        }

        public void Dispose()
        {
            if (this.connection != null)
            {
                this.connection.Dispose();
            }
        }
    }
}
