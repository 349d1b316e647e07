using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Reads the Reminders app's items: from iOS 14 the Reminders store (ZREMCDREMINDER),
    /// before that the reminders (entity_type 3) of Calendar.sqlitedb. Dates are
    /// cast to REAL, as Core Data declares them TIMESTAMP.
    /// </summary>
    public class ReminderDB : IDisposable
    {
        private SQLiteConnection connection;
        private Version version;

        public ReminderDB(string dbPath, Version version)
        {
            this.version = version;
            this.connection = CalendarDB.Open(dbPath);
        }

        public List<BaseIOSReminderRecord> GetItems(bool onlyUncompleted)
        {
            string sql = this.version.Major >= 14
                ? "SELECT r.Z_PK, r.ZTITLE, r.ZNOTES, CAST(r.ZCREATIONDATE AS REAL), CAST(r.ZLASTMODIFIEDDATE AS REAL), CAST(r.ZDUEDATE AS REAL), IFNULL(r.ZPRIORITY, 0), l.ZNAME, IFNULL(r.ZCOMPLETED, 0) FROM ZREMCDREMINDER r LEFT JOIN ZREMCDBASELIST l ON r.ZLIST = l.Z_PK WHERE IFNULL(r.ZMARKEDFORDELETION, 0) = 0"
                : "SELECT i.ROWID, i.summary, i.description, CAST(i.creation_date AS REAL), CAST(i.last_modified AS REAL), CAST(i.due_date AS REAL), IFNULL(i.priority, 0), c.title, i.completion_date IS NOT NULL FROM CalendarItem i LEFT JOIN Calendar c ON i.calendar_id = c.ROWID WHERE i.entity_type = 3";
            List<BaseIOSReminderRecord> items = new List<BaseIOSReminderRecord>();
            using (SQLiteCommand command = new SQLiteCommand(sql, this.connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    BaseIOSReminderRecord record = new BaseIOSReminderRecord();
                    record.id = reader.GetInt32(0);
                    record.title = reader[1] as string;
                    record.description = reader[2] as string;
                    record.addedTime = CalendarDB.ToTime(reader[3]);
                    record.modifiedTime = CalendarDB.ToTime(reader[4]);
                    record.dueTime = CalendarDB.ToTime(reader[5]);
                    record.priority = Convert.ToInt32(reader[6]);
                    record.list = reader[7] as string;
                    record.completed = Convert.ToInt64(reader[8]) != 0;
                    if (!onlyUncompleted || !record.completed)
                    {
                        items.Add(record);
                    }
                }
            }
            return items;
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }
}
