using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class CallLogTests
    {
        // incoming from a contact, outgoing FaceTime, missed; 2019-01-01 00:00 UTC + 0/100/200 s
        const string OldDb = "CREATE TABLE call (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT, date INTEGER, duration INTEGER, flags INTEGER, id INTEGER, name TEXT, read INTEGER);" +
            "INSERT INTO call (address, date, duration, flags) VALUES ('+15551234567', 1546300800, 65, 4), ('+15550000002', 1546300900, 30, 21), ('+15550000003', 1546301000, 0, 4);";
        internal const string NewDb = "CREATE TABLE ZCALLRECORD (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER, ZORIGINATED INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZADDRESS VARCHAR, ZNAME VARCHAR);" +
            "INSERT INTO ZCALLRECORD (ZANSWERED, ZCALLTYPE, ZORIGINATED, ZDATE, ZDURATION, ZADDRESS) VALUES (1, 1, 0, 567993600, 65, '+15551234567'), (1, 8, 1, 567993700, 30, '+15550000002'), (0, 1, 0, 567993800, 0, '+15550000003');";

        // what the contacts reader queries, with John Appleseed's mobile number
        const string AddressBook = "CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First, Last, Middle, FirstPhonetic, MiddlePhonetic, LastPhonetic, Organization, Department, Note, Kind, Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate, ModificationDate, ExternalIdentifier, StoreID, DisplayName, ExternalModificationTag, ExternalUUID, FirstSortSection, LastSortSection, FirstSortLanguageIndex, LastSortLanguageIndex, PersonLink, ImageURI, IsPreferredName);" +
            "CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, Type, ConstraintsPath, ExternalModificationTag, ExternalSyncTag, AccountID); CREATE TABLE ABGroup (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, StoreID, ExternalUUID, ExternalModificationTag);" +
            "CREATE TABLE ABGroupMembers (UID INTEGER PRIMARY KEY, group_id, member_type, member_id); CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id, property, identifier, label, value); CREATE TABLE ABMultiValueLabel (value);" +
            "CREATE TABLE ABMultiValueEntry (parent_id, key, value); CREATE TABLE ABMultiValueEntryKey (value); INSERT INTO ABStore VALUES (1, 'Local', NULL, 0, NULL, NULL, NULL, NULL);" +
            "INSERT INTO ABPerson (ROWID, First, Last, StoreID) VALUES (1, 'John', 'Appleseed', 1); INSERT INTO ABMultiValue VALUES (1, 1, 3, 0, NULL, '+1 (555) 123-4567');";

        [Theory]
        [InlineData("7.1")]
        [InlineData("12.1")]
        public void ListsCallsOfEachSchemaWithContactNames(string version)
        {
            using (var fx = new BackupFixture(version))
            {
                fx.AddDb("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb", AddressBook);
                fx.AddDb("HomeDomain", "Library/AddressBook/AddressBookImages.sqlitedb", "CREATE TABLE ABThumbnailImage (record_id, data); CREATE TABLE ABFullSizeImage (record_id, data);");
                if (version == "7.1")
                    fx.AddDb("WirelessDomain", "Library/CallHistory/call_history.db", OldDb);
                else
                    fx.AddDb("HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", NewDb);
                ICallItemList list = fx.Open().CallLogManager.CallLog;

                Assert.True(list.Load(null, null).WaitTaskDone());
                ICallItem[] calls = list.Cast<ICallItem>().ToArray();
                Assert.Equal(new[] { CallType.Incoming, CallType.Outgoing, CallType.Missed }, calls.Select(c => c.CallType).ToArray());
                Assert.Equal(new[] { ExtCallType.Normal, ExtCallType.FaceTime, ExtCallType.Normal }, calls.Select(c => c.ExtCallType).ToArray());
                Assert.Equal("+15551234567", calls[0].Number);
                Assert.Equal("John Appleseed", calls[0].Name);
                Assert.True(string.IsNullOrEmpty(calls[2].Name));
                Assert.Equal(TimeSpan.FromSeconds(65), calls[0].Duration);
                Assert.Equal(new DateTime(2019, 1, 1, 0, 1, 40, DateTimeKind.Utc), calls[1].Time.ToUniversalTime());
            }
        }

        [Fact]
        public void LoadWithDeletedAddsTheDeletedCalls()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", NewDb + "PRAGMA secure_delete=0; DELETE FROM ZCALLRECORD WHERE Z_PK = 2;");
                ICallItemList list = fx.Open().CallLogManager.CallLog;

                Assert.True(list.Load(MobileResLoadWay.Deleted, null, null).WaitTaskDone());
                Assert.Equal(new[] { "+15551234567", "+15550000003", "+15550000002" }, list.Cast<ICallItem>().Select(c => c.Number).ToArray());
            }
        }

        [Fact]
        public void BackupWithoutCallHistoryListsNothingAndFails()
        {
            using (var fx = new BackupFixture())
            {
                CallItemList list = (CallItemList)fx.Open().CallLogManager.CallLog;

                Assert.False(list.Load(null, null).WaitTaskDone());
                Assert.Equal(0, list.Count);
                Assert.Equal(SyncState.Failed, list.SyncState);
            }
        }
    }
}
