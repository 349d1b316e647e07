using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class CalendarTests
    {
        internal const string Schema =
            "CREATE TABLE Store (ROWID INTEGER PRIMARY KEY, name TEXT);" +
            "CREATE TABLE Calendar (ROWID INTEGER PRIMARY KEY, title TEXT, external_id TEXT, store_id INTEGER);" +
            "CREATE TABLE CalendarItem (ROWID INTEGER PRIMARY KEY, summary TEXT, description TEXT, start_date REAL, end_date REAL, calendar_id INTEGER," +
            " entity_type INTEGER, priority INTEGER, due_date REAL, completion_date REAL, creation_date REAL, last_modified REAL);" +
            "CREATE TABLE Alarm (ROWID INTEGER PRIMARY KEY, trigger_interval INTEGER, calendaritem_owner_id INTEGER);" +
            "INSERT INTO Store VALUES (1, 'Default'), (2, 'Subscribed Calendars');" +
            "INSERT INTO Calendar VALUES (1, 'Home', 'h', 1), (2, 'Holidays', '__HolidayCalendar__', 1), (3, 'Sports', 's', 2), (4, NULL, 'n', 1), (5, 'Errands', 'e', 1);";

        [Fact]
        public void ListsCalendarsAndEventsWithTheirAlarms()
        {
            using (var fixture = new BackupFixture())
            {
                fixture.AddDb("HomeDomain", "Library/Calendar/Calendar.sqlitedb", Schema +
                    "INSERT INTO CalendarItem (ROWID, summary, start_date, end_date, calendar_id, entity_type) VALUES" +
                    " (7, 'Dentist', 600000000, 600003600, 1, 2), (8, 'Lunch', 600100000, 600103600, 1, 2)," +
                    " (9, 'New Year', 600200000, 600286400, 2, 2), (10, 'Match', 1, 2, 3, 2), (11, 'Buy milk', NULL, NULL, 5, 3);" +
                    "INSERT INTO Alarm VALUES (1, -900, 7), (2, -3600, 7);");
                CalendarManager manager = fixture.Open().CalendarManager;

                Assert.True(manager.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "Home", "Errands" }, manager.Calendars.Select(c => c.Title));
                Assert.Equal(new[] { "Dentist", "Lunch" }, manager.Events.Select(e => e.Title));
                Assert.Equal(new long[] { 15, 60 }, ((CalendarReminderList)manager.Events.Find(7).Reminders).Select(r => r.Minutes));
                Assert.Empty((CalendarReminderList)manager.Events.Find(8).Reminders);
            }
        }

        [Fact]
        public void RecoversDeletedEventsWhenAsked()
        {
            using (var fixture = new BackupFixture())
            {
                fixture.AddDb("HomeDomain", "Library/Calendar/Calendar.sqlitedb", "PRAGMA secure_delete = OFF;" + Schema +
                    "INSERT INTO CalendarItem (ROWID, summary, description, start_date, end_date, calendar_id, entity_type) VALUES" +
                    " (7, 'Dentist', 'teeth', 600000000, 600003600, 1, 2), (8, 'Old party', 'cake and music for everyone', 500000000, 500003600, 1, 2);" +
                    "DELETE FROM CalendarItem WHERE ROWID = 8;");
                CalendarManager manager = fixture.Open().CalendarManager;

                Assert.True(manager.Load(MobileResLoadWay.AndRecovery, null, null).WaitTaskDone());

                Assert.Equal(new[] { "Dentist", "Old party" }, manager.Events.Select(e => e.Title));
            }
        }

        [Fact]
        public void ListsDoneAndOpenRemindersOfCalendarDB()
        {
            using (var fixture = new BackupFixture("12.1"))
            {
                fixture.AddDb("HomeDomain", "Library/Calendar/Calendar.sqlitedb", Schema +
                    "INSERT INTO CalendarItem (ROWID, summary, calendar_id, entity_type, priority, completion_date) VALUES" +
                    " (3, 'Buy milk', 5, 3, 1, 600000000), (4, 'Call mum', 5, 3, 0, NULL), (5, 'Dentist', 1, 2, 0, NULL);");
                ReminderList reminders = fixture.Open().ReminderManager.Reminders;

                Assert.True(reminders.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "Buy milk:True:Errands", "Call mum:False:Errands" }, reminders.Select(r => r.Title + ":" + r.Completed + ":" + r.List));
            }
        }

        [Fact]
        public void ListsRemindersOfTheLargestRemindersStoreFromIOS14()
        {
            using (var fixture = new BackupFixture("14.2"))
            {
                const string store = "Library/Reminders/Container_v1/Stores/Data-";
                const string schema = "CREATE TABLE ZREMCDBASELIST (Z_PK INTEGER PRIMARY KEY, ZNAME TEXT);" +
                    "CREATE TABLE ZREMCDREMINDER (Z_PK INTEGER PRIMARY KEY, ZTITLE TEXT, ZNOTES TEXT, ZCREATIONDATE TIMESTAMP, ZLASTMODIFIEDDATE TIMESTAMP," +
                    " ZDUEDATE TIMESTAMP, ZPRIORITY INTEGER, ZLIST INTEGER, ZCOMPLETED INTEGER, ZMARKEDFORDELETION INTEGER);";
                fixture.AddDb("HomeDomain", store + "local.sqlite", schema);
                fixture.AddDb("HomeDomain", store + "A1B2.sqlite", schema + "INSERT INTO ZREMCDBASELIST VALUES (1, 'Shopping');" +
                    "INSERT INTO ZREMCDREMINDER (Z_PK, ZTITLE, ZDUEDATE, ZLIST, ZCOMPLETED, ZMARKEDFORDELETION) VALUES" +
                    " (1, 'Eggs', 600000000.5, 1, 1, 0), (2, 'Bread', NULL, 1, 0, 0), (3, 'Gone', NULL, 1, 0, 1);" +
                    "CREATE TABLE ZPAD (x BLOB); INSERT INTO ZPAD VALUES (zeroblob(50000));");
                ReminderList reminders = fixture.Open().ReminderManager.Reminders;

                Assert.True(reminders.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "Eggs:True:Shopping", "Bread:False:Shopping" }, reminders.Select(r => r.Title + ":" + r.Completed + ":" + r.List));
            }
        }

        [Fact]
        public void BackupWithoutCalendarOrRemindersLoadsNothing()
        {
            using (var fixture = new BackupFixture())
            {
                iCloudDevice device = fixture.Open();

                Assert.False(device.CalendarManager.Load(null, null).WaitTaskDone());
                Assert.False(device.ReminderManager.Reminders.Load(null, null).WaitTaskDone());
                Assert.Empty(device.CalendarManager.Calendars);
                Assert.Empty(device.ReminderManager.Reminders);
            }
        }
    }
}
