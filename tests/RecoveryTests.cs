using System.Data.SQLite;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    /// <summary>
    /// The recovering families without a recovery test of their own: the deleted rows come back marked recovered, the live ones stay unmarked.
    /// </summary>
    public class RecoveryTests
    {
        const string Bookmarks = "PRAGMA secure_delete = OFF; CREATE TABLE bookmarks (id INTEGER PRIMARY KEY, special_id INTEGER, parent INTEGER, type INTEGER," +
            " title TEXT, url TEXT, num_children INTEGER, order_index INTEGER); INSERT INTO bookmarks (id, parent, type, title, url) VALUES (0, NULL, 1, 'Root', NULL)," +
            " (1, 0, 0, 'Apple', 'https://www.apple.com/'), (2, 0, 0, 'Old shop', 'https://shop.example.com/cart');";

        // iOS 12: reminders (entity_type 3) and events (2) in CalendarItem; iOS 14: the Reminders store. A reminder of the list Errands is deleted, and on iOS 12 an event.
        const string Calendar12 = CalendarTests.Schema + "INSERT INTO CalendarItem (ROWID, summary, calendar_id, entity_type, priority) VALUES" +
            " (1, 'Buy milk', 5, 3, 1), (2, 'Call the plumber about the leak', 5, 3, 5), (3, 'Dentist appointment', 1, 2, 0); DELETE FROM CalendarItem WHERE ROWID IN (2, 3);";
        const string Reminders14 = "CREATE TABLE ZREMCDBASELIST (Z_PK INTEGER PRIMARY KEY, ZNAME TEXT); INSERT INTO ZREMCDBASELIST VALUES (5, 'Errands');" +
            "CREATE TABLE ZREMCDREMINDER (Z_PK INTEGER PRIMARY KEY, ZTITLE TEXT, ZNOTES TEXT, ZCREATIONDATE TIMESTAMP, ZLASTMODIFIEDDATE TIMESTAMP, ZDUEDATE TIMESTAMP, ZPRIORITY INTEGER," +
            " ZLIST INTEGER, ZCOMPLETED INTEGER, ZMARKEDFORDELETION INTEGER); INSERT INTO ZREMCDREMINDER (Z_PK, ZTITLE, ZLIST, ZPRIORITY) VALUES" +
            " (1, 'Buy milk', 5, 1), (2, 'Call the plumber about the leak', 5, 5); DELETE FROM ZREMCDREMINDER WHERE Z_PK = 2;";

        static string[] Titles(System.Collections.IEnumerable items, System.Func<object, string> title, bool recovered)
        {
            return items.Cast<object>().Where(i => IRecoveryDataItemHelper.IsRecovered(i) == recovered).Select(title).ToArray();
        }

        [Theory]
        [InlineData("DELETE FROM bookmarks WHERE id = 2;", new[] { "Apple" }, new[] { "Old shop" })]
        [InlineData("", new[] { "Apple", "Old shop" }, new string[0])]
        public void Bookmarks_DeletedRowsComeBackMarkedAndNothingWhenNothingWasDeleted(string delete, string[] live, string[] recovered)
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/Safari/Bookmarks.db", Bookmarks + delete);
                BookmarkList list = fx.Open().BookmarkManager.Bookmarks;

                Assert.True(list.Load(MobileResLoadWay.AndRecovery, null, null).WaitTaskDone());
                Assert.Equal(live, Titles(list, b => ((Bookmark)b).Title, false));
                Assert.Equal(recovered, Titles(list, b => ((Bookmark)b).Title, true));
                Assert.Equal("https://shop.example.com/cart", list.Cast<Bookmark>().Last().Url);
            }
        }

        [Fact]
        public void Contacts_DeletedPersonComesBackMarked()
        {
            using (var fx = ContactTests.AddressBookBackup())
            {
                iCloudDevice device = fx.Open();
                using (var db = new SQLiteConnection("Data Source=" + device.BackupDirectoryInfo.ContactDBFullPath + ";Pooling=False"))
                {
                    db.Open();
                    new SQLiteCommand("PRAGMA secure_delete = OFF; DELETE FROM ABPerson WHERE ROWID = 2;", db).ExecuteNonQuery();
                }

                Assert.True(device.ContactManager.Load(MobileResLoadWay.Deleted, null, null).WaitTaskDone());
                Assert.Equal(new[] { "John Appleseed" }, Titles(device.ContactManager.Contacts, c => ((Contact)c).FullName, false));
                Assert.Equal(new[] { "Anna Berg" }, Titles(device.ContactManager.Contacts, c => ((Contact)c).FullName, true));
            }
        }

        [Fact]
        public void Calls_DeletedCallWithItsAddressAsBlobComesBackMarked()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", CallLogTests.NewDb +
                    "UPDATE ZCALLRECORD SET ZADDRESS = CAST(ZADDRESS AS BLOB); PRAGMA secure_delete = OFF; DELETE FROM ZCALLRECORD WHERE Z_PK = 2;");
                ICallItemList list = fx.Open().CallLogManager.CallLog;

                Assert.True(list.Load(MobileResLoadWay.Deleted, null, null).WaitTaskDone());
                Assert.Equal(new[] { "+15551234567", "+15550000003" }, Titles(list, c => ((ICallItem)c).Number, false));
                Assert.Equal(new[] { "+15550000002" }, Titles(list, c => ((ICallItem)c).Number, true));
            }
        }

        [Fact]
        public void Messages_DeletedIos6MessageGetsItsNumberFromTheHandleTable()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/SMS/sms.db", "PRAGMA secure_delete = OFF;" + SmsTests.Ios6 + "DELETE FROM message WHERE ROWID = 4;");
                SmsThreadList threads = fx.Open().SMSManager.Threads;

                Assert.True(threads.Load(MobileResLoadWay.Recovery, null, null).WaitTaskDone());
                SmsThread thread = threads.Cast<SmsThread>().Last();
                Assert.Equal(new[] { "bob@example.com" }, thread.Numbers);
                Assert.Equal(new[] { "Yo:bob@example.com" }, Titles(thread.Items, m => ((SmsItem)m).Body + ":" + ((SmsItem)m).Number, true));
            }
        }

        // Core Data's column order (integers, dates, then text), as on iOS; 120: a row of 128 bytes or more, whose payload length takes a 2-byte varint;
        // 192: the two rows make a free block of 258 bytes, whose header 00 00 01 02 after zero bytes also reads as a cell a byte early
        [Theory]
        [InlineData(21)]
        [InlineData(120)]
        [InlineData(192)]
        public void Notes_DeletedNoteComesBackMarked(int length)
        {
            string snippet = "A secret trip to Rome".PadRight(length, '.');
            using (var fx = new BackupFixture())
            {
                fx.AddDb("AppDomainGroup-group.com.apple.notes", "NoteStore.sqlite", "PRAGMA secure_delete = OFF;" +
                    "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" +
                    "INSERT INTO Z_PRIMARYKEY VALUES (12, 'ICFolder', 0, 1), (14, 'ICNote', 0, 3), (5, 'ICAttachment', 0, 0);" +
                    "CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZFOLDER INTEGER, ZNOTE INTEGER, ZMEDIA INTEGER, ZPARENTATTACHMENT INTEGER, ZATTACHMENT INTEGER, ZISPASSWORDPROTECTED INTEGER," +
                    " ZCREATIONDATE1 TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZLASTVIEWEDMODIFICATIONDATE TIMESTAMP, ZIDENTIFIER VARCHAR, ZTITLE1 VARCHAR, ZTITLE2 VARCHAR, ZSNIPPET VARCHAR, ZFILENAME VARCHAR);" +
                    "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE2) VALUES (1, 12, 'Notes');" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE1, ZSNIPPET, ZFOLDER, ZMODIFICATIONDATE1) VALUES" +
                    " (2, 14, 'Shopping', 'Milk', 1, 600000000), (3, 14, 'Old plan', '" + snippet + "', 1, 600000100), (4, 14, 'Trip', 'Rome', 1, 600000200);" +
                    "DELETE FROM ZICCLOUDSYNCINGOBJECT WHERE Z_PK IN (3, 4);");
                NotesManager manager = fx.Open().NotesManager;

                Assert.True(manager.Load(MobileResLoadWay.Recover, null, null).WaitTaskDone());
                NoteItemList notes = ((NoteFolder)manager.Folders.Single()).Items;
                Assert.Equal(new[] { "Shopping" }, Titles(notes, n => ((NoteItem)n).Title, false));
                Assert.Equal(new[] { "Trip", "Old plan" }, Titles(notes, n => ((NoteItem)n).Title, true));
                Assert.Equal(snippet, notes.Cast<NoteItem>().Last().Summary);
                Assert.Equal(new System.DateTime(2020, 1, 6, 10, 41, 40, System.DateTimeKind.Utc), notes.Cast<NoteItem>().Last().ModifiedTime.ToUniversalTime());
            }
        }

        [Fact]
        public void History_DeletedItemComesBackMarked()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("AppDomain-com.apple.mobilesafari", "Library/Safari/History.db", "PRAGMA secure_delete = OFF;" +
                    "CREATE TABLE history_items (id INTEGER PRIMARY KEY, url TEXT, domain_expansion TEXT, visit_count INTEGER);" +
                    "CREATE TABLE history_visits (id INTEGER PRIMARY KEY, history_item INTEGER, visit_time REAL, title TEXT, load_successful BOOLEAN DEFAULT 1);" +
                    "INSERT INTO history_items VALUES (1, 'https://www.apple.com/', 'apple', 2), (2, 'https://private.example.com/secret', 'private', 7);" +
                    "INSERT INTO history_visits (history_item, visit_time, title) VALUES (1, 600000000, 'Apple'); DELETE FROM history_items WHERE id = 2;");
                BrowserHistoryList list = fx.Open().BrowserHistoryManager.Histories;

                Assert.True(list.Load(MobileResLoadWay.AndRecovery, null, null).WaitTaskDone());
                Assert.Equal(new[] { "https://www.apple.com/" }, Titles(list, h => ((BrowserHistory)h).Url, false));
                Assert.Equal(new[] { "https://private.example.com/secret" }, Titles(list, h => ((BrowserHistory)h).Url, true));
                Assert.Equal(7, list.Cast<BrowserHistory>().Last().VisitCount);
            }
        }

        [Fact]
        public void Line_TwoDeletedMessagesOfOneChatBothComeBackMarked()
        {
            using (var fx = new BackupFixture())
            {
                LineManager manager = ViberLineTests.OpenLine(fx, "PRAGMA secure_delete = OFF; DELETE FROM ZMESSAGE WHERE Z_PK IN (1, 2);");

                Assert.True(manager.Threads.Load(MobileResLoadWay.Deleted, null, null).WaitTaskDone());
                Assert.Equal(new[] { "Hello", "Hi Ann" }, Titles(manager.Threads[0].Items, m => ((LineMsgItem)m).Body, true).OrderBy(b => b));
            }
        }

        [Theory]
        [InlineData("12.1", "Library/Calendar/Calendar.sqlitedb", Calendar12)]
        [InlineData("14.2", "Library/Reminders/Container_v1/Stores/Data-1.sqlite", Reminders14)]
        public void Reminders_DeletedReminderComesBackMarkedWithItsListNotTheDeletedEvent(string version, string path, string sql)
        {
            using (var fx = new BackupFixture(version))
            {
                fx.AddDb("HomeDomain", path, "PRAGMA secure_delete = OFF;" + sql);
                ReminderList list = fx.Open().ReminderManager.Reminders;

                Assert.True(list.Load(MobileResLoadWay.Repair, null, null).WaitTaskDone());
                Assert.Equal(new[] { "Buy milk" }, Titles(list, r => ((Reminder)r).Title, false));
                Assert.Equal(new[] { "Call the plumber about the leak" }, Titles(list, r => ((Reminder)r).Title, true));
                Assert.Equal(5, list.Cast<Reminder>().Last().Priority);
                Assert.Equal("Errands", list.Cast<Reminder>().Last().List);
            }
        }

        [Fact]
        public void Calendar_Ios12DeletedEventComesBackMarkedNotTheDeletedReminder()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/Calendar/Calendar.sqlitedb", "PRAGMA secure_delete = OFF;" + Calendar12);
                CalendarManager manager = fx.Open().CalendarManager;

                Assert.True(manager.Load(MobileResLoadWay.AndRecovery, null, null).WaitTaskDone());
                Assert.Equal(new[] { "Dentist appointment" }, Titles(manager.Events, e => ((CalendarEvent)e).Title, true));
            }
        }

        [Fact]
        public void Messages_DeletedIos6MessagesOfTwoChatsStayApart()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/SMS/sms.db", "PRAGMA secure_delete = OFF;" + SmsTests.Ios6 + "DELETE FROM message WHERE ROWID IN (1, 4);");
                SmsThreadList threads = fx.Open().SMSManager.Threads;

                Assert.True(threads.Load(MobileResLoadWay.Recovery, null, null).WaitTaskDone());
                SmsThread thread = threads.Cast<SmsThread>().Last();
                Assert.Equal(new[] { "bob@example.com" }, thread.Numbers);
                Assert.Equal(new[] { "Yo:bob@example.com" }, Titles(thread.Items, m => ((SmsItem)m).Body + ":" + ((SmsItem)m).Number, true));
            }
        }
    }
}
