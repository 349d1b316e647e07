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
        public void Notes_DeletedNoteComesBackMarked()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("AppDomainGroup-group.com.apple.notes", "NoteStore.sqlite", "PRAGMA secure_delete = OFF;" +
                    "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);" +
                    "INSERT INTO Z_PRIMARYKEY VALUES (12, 'ICFolder', 0, 1), (14, 'ICNote', 0, 3), (5, 'ICAttachment', 0, 0);" +
                    "CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZIDENTIFIER VARCHAR, ZTITLE1 VARCHAR, ZTITLE2 VARCHAR, ZSNIPPET VARCHAR," +
                    " ZFOLDER INTEGER, ZCREATIONDATE1 TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZNOTE INTEGER, ZMEDIA INTEGER, ZPARENTATTACHMENT INTEGER, ZATTACHMENT INTEGER, ZFILENAME VARCHAR);" +
                    "CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE2) VALUES (1, 12, 'Notes');" +
                    "INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE1, ZSNIPPET, ZFOLDER, ZMODIFICATIONDATE1) VALUES" +
                    " (2, 14, 'Shopping', 'Milk', 1, 600000000), (3, 14, 'Old plan', 'A secret trip to Rome', 1, 600000100);" +
                    "DELETE FROM ZICCLOUDSYNCINGOBJECT WHERE Z_PK = 3;");
                NotesManager manager = fx.Open().NotesManager;

                Assert.True(manager.Load(MobileResLoadWay.Recover, null, null).WaitTaskDone());
                NoteItemList notes = ((NoteFolder)manager.Folders.Single()).Items;
                Assert.Equal(new[] { "Shopping" }, Titles(notes, n => ((NoteItem)n).Title, false));
                Assert.Equal(new[] { "Old plan" }, Titles(notes, n => ((NoteItem)n).Title, true));
                Assert.Equal("A secret trip to Rome", notes.Cast<NoteItem>().Last().Summary);
            }
        }
    }
}
