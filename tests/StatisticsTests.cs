using System.IO;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void CountsAndSizesEachCategoryAndAReloadGivesTheSame()
        {
            using (var fx = new BackupFixture())
            {
                string contacts = fx.AddDb("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb", "CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First); INSERT INTO ABPerson (First) VALUES ('A'), ('B');");
                string sms = fx.AddDb("HomeDomain", "Library/SMS/sms.db", "CREATE TABLE message (ROWID INTEGER PRIMARY KEY, item_type INTEGER); INSERT INTO message (item_type) VALUES (0), (0), (0), (0);");
                string calls = fx.AddDb("WirelessDomain", "Library/CallHistory/call_history.db", "CREATE TABLE call (ROWID INTEGER PRIMARY KEY, address); INSERT INTO call (address) VALUES ('1'), ('2'), ('3');");
                string voicemail = fx.AddDb("HomeDomain", "Library/Voicemail/voicemail.db", "CREATE TABLE voicemail (ROWID INTEGER PRIMARY KEY, sender); INSERT INTO voicemail (sender) VALUES ('1');");
                string whatsapp = fx.AddDb("AppDomainGroup-group.net.whatsapp.WhatsApp.shared", "ChatStorage.sqlite", "CREATE TABLE ZWAMESSAGE (Z_PK INTEGER PRIMARY KEY, ZTEXT); INSERT INTO ZWAMESSAGE (ZTEXT) VALUES ('hi'), ('yo');");
                var stats = fx.Open().DataStatistics;

                for (int load = 0; load < 2; load++)
                {
                    Assert.True(stats.Load(null, null).WaitTaskDone());
                    Assert.Equal(2, stats.Contacts.Count);
                    Assert.Equal(new FileInfo(contacts).Length, stats.Contacts.Size);
                    Assert.Equal(4, stats.Sms.Count);
                    Assert.Equal(new FileInfo(sms).Length, stats.Sms.Size);
                    Assert.Equal(3, stats.Calllog.Count);
                    Assert.Equal(new FileInfo(calls).Length, stats.Calllog.Size);
                    Assert.Equal(1, stats.Voicemails.Count);
                    Assert.Equal(new FileInfo(voicemail).Length, stats.Voicemails.Size);
                    IStatItem2 chats = stats.Stats.Get(MobileDataType.WhatsApp);
                    Assert.Equal(2, chats.Count);
                    Assert.Equal(new FileInfo(whatsapp).Length, chats.Size);
                }
            }
        }

        // The newer call log and voice memo DBs (iOS 14) and the old notes DB (iOS 8) are sized as well as counted.
        [Theory]
        [InlineData("14.2", "HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", "ZCALLRECORD", MobileDataType.Call)]
        [InlineData("14.2", "MediaDomain", "Media/Recordings/CloudRecordings.db", "ZCLOUDRECORDING", MobileDataType.Recordings)]
        [InlineData("8.4", "HomeDomain", "Library/Notes/notes.sqlite", "ZNOTE", MobileDataType.Notes)]
        public void SizesTheFileTheReaderCounts(string version, string domain, string path, string table, MobileDataType type)
        {
            using (var fx = new BackupFixture(version))
            {
                string db = fx.AddDb(domain, path, "CREATE TABLE " + table + " (Z_PK INTEGER PRIMARY KEY); INSERT INTO " + table + " VALUES (1), (2);");
                var stats = fx.Open().DataStatistics;

                Assert.True(stats.Load(null, null).WaitTaskDone());
                IStatItem2 item = stats.Stats.Get(type);
                Assert.Equal(2, item.Count);
                Assert.Equal(new FileInfo(db).Length, item.Size);
            }
        }

        [Fact]
        public void AnEmptyBackupGivesZeros()
        {
            using (var fx = new BackupFixture())
            {
                var stats = fx.Open().DataStatistics;

                Assert.True(stats.Load(null, null).WaitTaskDone());
                foreach (IStatItem2 item in stats.Stats)
                {
                    Assert.Equal(0, item.Count);
                    Assert.Equal(0, item.Size);
                }
            }
        }
    }
}
