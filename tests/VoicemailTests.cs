using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class VoicemailTests
    {
        static readonly byte[] Audio = Encoding.ASCII.GetBytes("#!AMR\n audio");
        // read, unread and trashed; 2019-01-01 00:00 UTC + 0/100/200 s
        const string VoicemailDb = "CREATE TABLE voicemail (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, remote_uid INTEGER, date INTEGER, token TEXT, sender TEXT, callback_num TEXT, duration INTEGER, expiration INTEGER, trashed_date INTEGER, flags INTEGER);" +
            "INSERT INTO voicemail VALUES (1, 101, 1546300800, 'Complete', '+15551234567', NULL, 12, 0, 0, 3), (2, 102, 1546300900, 'Complete', '+15550000002', NULL, 5, 0, 0, 2), (3, 103, 1546301000, 'Complete', '+15550000003', NULL, 7, 0, 1546302000, 11);";

        static bool Export(IAsyncTask task)
        {
            return ((AsyncTask)task).Start(ExpectTaskState.Synchronize).WaitTaskDone();
        }

        [Fact]
        public void ListsVoicemailsAndExportsTheirAudio()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/Voicemail/voicemail.db", VoicemailDb);
                fx.AddFile("HomeDomain", "Library/Voicemail/1.amr", Audio);
                VoicemailList list = fx.Open().VoicemailManager.Voicemails;

                Assert.True(list.Load(null, null).WaitTaskDone());
                Voicemail[] items = list.ToArray();
                Assert.Equal(new[] { "+15551234567", "+15550000002", "+15550000003" }, items.Select(v => v.Number).ToArray());
                Assert.Equal(new[] { VoicemailState.Read, VoicemailState.Unread, VoicemailState.Deleted }, items.Select(v => v.State).ToArray());
                Assert.Equal(12, items[0].Duration);
                Assert.Equal(new DateTime(2019, 1, 1, 0, 0, 0, DateTimeKind.Utc), items[0].AddedTime.ToUniversalTime());
                Assert.Equal(Audio.Length, items[0].Size);
                string target = Path.Combine(fx.PackagePath, "out.amr");
                Assert.True(Export(items[0].Get(new FileProvider(target), null, null)));
                Assert.Equal(Audio, File.ReadAllBytes(target));
            }
        }

        [Fact]
        public void LoadWithRecoveryAddsTheDeletedVoicemails()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/Voicemail/voicemail.db", VoicemailDb + "PRAGMA secure_delete=0; DELETE FROM voicemail WHERE ROWID = 2;");
                VoicemailList list = fx.Open().VoicemailManager.Voicemails;

                Assert.True(list.Load(MobileResLoadWay.SupportRecovery, null, null).WaitTaskDone());
                Assert.Equal(new[] { "+15551234567", "+15550000003", "+15550000002" }, list.Select(v => v.Number).ToArray());
            }
        }

        [Theory]
        [InlineData("11.4", "Recordings.db", "ZRECORDING", "/var/mobile/Media/Recordings/")]
        [InlineData("12.1", "CloudRecordings.db", "ZCLOUDRECORDING", "")]
        public void ListsVoiceMemosWithAudioOfEachFormAndExportsThem(string version, string db, string table, string folder)
        {
            using (var fx = new BackupFixture(version))
            {
                fx.AddDb("MediaDomain", "Media/Recordings/" + db, string.Format(
                    "CREATE TABLE {0} (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZCUSTOMLABEL VARCHAR, ZPATH VARCHAR);" +
                    "INSERT INTO {0} VALUES (1, 1, 1, 567993600, 3.5, 'Lecture', '{1}20190101 000000.m4a'), (2, 1, 1, 567993700, 2, NULL, '{1}20190101 000140.m4a');", table, folder));
                fx.AddFile("MediaDomain", "Media/Recordings/20190101 000000.m4a", Audio);
                RecordingManager manager = fx.Open().RecordingManager;

                Assert.True(manager.Load(null, null).WaitTaskDone());
                RecordingMedia memo = manager.Voicememos.Cast<RecordingMedia>().Single();
                Assert.Equal("Lecture", memo.Title);
                Assert.Equal(3.5, memo.Duration);
                Assert.Equal(new DateTime(2019, 1, 1, 0, 0, 0, DateTimeKind.Utc), memo.AddedTime.ToUniversalTime());
                string target = Path.Combine(fx.PackagePath, "out.m4a");
                Assert.True(Export(memo.Get(new FileProvider(target), null, null)));
                Assert.Equal(Audio, File.ReadAllBytes(target));
            }
        }

        [Theory]
        [InlineData("11.4", "Recordings.db", "ZRECORDING", "/var/mobile/Media/Recordings/")]
        [InlineData("12.1", "CloudRecordings.db", "ZCLOUDRECORDING", "")]
        public void ExportsTheAudioOfAVoiceMemoKeptAsAComposition(string version, string db, string table, string folder)
        {
            using (var fx = new BackupFixture(version))
            {
                fx.AddDb("MediaDomain", "Media/Recordings/" + db, string.Format(
                    "CREATE TABLE {0} (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZCUSTOMLABEL VARCHAR, ZPATH VARCHAR);" +
                    "INSERT INTO {0} VALUES (1, 1, 1, 567993600, 3.5, 'Lecture', '{1}20190101 000000.m4a');", table, folder));
                fx.AddPlist("MediaDomain", "Media/Recordings/20190101 000000.composition/manifest.plist", "<plist version=\"1.0\"><dict><key>RCDecomposedFragments</key><array><dict>" +
                    "<key>RCAVOutputURL</key><string>file:///var/mobile/Media/Recordings/20190101%20000000.composition/fragment-0.m4a</string></dict></array></dict></plist>");
                fx.AddFile("MediaDomain", "Media/Recordings/20190101 000000.composition/fragment-0.m4a", Audio);
                RecordingManager manager = fx.Open().RecordingManager;

                Assert.True(manager.Load(null, null).WaitTaskDone());
                RecordingMedia memo = manager.Voicememos.Cast<RecordingMedia>().Single();
                string target = Path.Combine(fx.PackagePath, "out.m4a");
                Assert.True(Export(memo.Get(new FileProvider(target), null, null)));
                Assert.Equal(Audio, File.ReadAllBytes(target));
            }
        }

        [Fact]
        public void BackupWithNeitherDatabaseListsNothing()
        {
            using (var fx = new BackupFixture())
            {
                iCloudDevice device = fx.Open();

                Assert.False(device.VoicemailManager.Voicemails.Load(null, null).WaitTaskDone());
                Assert.Equal(0, device.VoicemailManager.Voicemails.Count);
                Assert.False(device.RecordingManager.Load(null, null).WaitTaskDone());
                Assert.Equal(SyncState.NoDB, device.RecordingManager.SyncState);
            }
        }
    }
}
