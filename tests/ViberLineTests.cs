using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class ViberLineTests
    {
        const string ViberDomain = "AppDomainGroup-group.viber.share.container", ViberDb = "com.viber/database/Contacts.data";
        const string LineDomain = "AppDomainGroup-group.com.linecorp.line";

        // Two chats (Ann; Bob; numbers in ZPHONENUMBER by member), Ann's picture message with two attachments; a call from Ann, one to Bob, a missed one. Dates 2001-based.
        const string Viber = @"
CREATE TABLE ZCONVERSATION (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDATE TIMESTAMP, ZNAME VARCHAR);
CREATE TABLE ZMEMBER (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZDISPLAYFULLNAME VARCHAR);
CREATE TABLE ZPHONENUMBER (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZMEMBER INTEGER, ZPHONE VARCHAR, ZCANONIZEDPHONENUM VARCHAR);
CREATE TABLE ZVIBERMESSAGE (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZATTACHMENT INTEGER, ZCONVERSATION INTEGER, ZPHONENUMINDEX INTEGER, ZDATE TIMESTAMP, ZSTATE VARCHAR, ZTEXT VARCHAR);
CREATE TABLE ZATTACHMENT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZMESSAGE INTEGER, ZDATE TIMESTAMP, ZNAME VARCHAR, ZPATH VARCHAR, ZTYPE VARCHAR);
CREATE TABLE ZRECENTSLINE (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZPHONENUMBER VARCHAR);
CREATE TABLE ZRECENT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZRECENTSLINE INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZCALLTYPE VARCHAR);
INSERT INTO ZCONVERSATION VALUES (1, 5, 1, 600000100, NULL), (2, 5, 1, 600000300, NULL);
INSERT INTO ZMEMBER VALUES (1, 9, 1, 'Ann'), (2, 9, 1, 'Bob');
INSERT INTO ZPHONENUMBER VALUES (7, 10, 1, 2, '+15550000002', '15550000002'), (8, 10, 1, 1, '+15550000001', '15550000001');
INSERT INTO ZVIBERMESSAGE VALUES (1, 12, 1, NULL, 1, 1, 600000000, 'received', 'Hi there'), (2, 12, 1, 1, 1, 1, 600000100, 'read', 'Photos'),
 (3, 12, 1, NULL, 2, 2, 600000200, 'delivered', 'Bob text'), (4, 12, 1, NULL, 2, 2, 600000300, 'received', 'Bob reply');
INSERT INTO ZATTACHMENT VALUES (1, 3, 1, 2, 600000100, 'a.jpg', 'p/a.jpg', 'picture'), (2, 3, 1, 2, 600000100, 'b.mp4', 'p/b.mp4', 'video');
INSERT INTO ZRECENTSLINE VALUES (1, 14, 1, '+15550000001'), (2, 14, 1, '+15550000002');
INSERT INTO ZRECENT VALUES (1, 13, 1, 1, 600001000, 65, 'incoming'), (2, 13, 1, 2, 600002000, 30, 'outgoing'), (3, 13, 1, 1, 600003000, 0, 'missed');";

        const string LinePlist = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict><key>mid</key><string>u0me</string></dict></plist>";

        // A chat with Ann: her text, my text, her picture. Timestamps: milliseconds since 1970.
        const string Line = @"
CREATE TABLE ZCHAT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZLASTUPDATED INTEGER, ZMID VARCHAR);
CREATE TABLE ZUSER (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZMID VARCHAR, ZNAME VARCHAR);
CREATE TABLE ZMESSAGE (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCHAT INTEGER, ZSENDER INTEGER, ZCONTENTTYPE INTEGER, ZTIMESTAMP INTEGER, ZID VARCHAR, ZTEXT VARCHAR);
INSERT INTO ZCHAT VALUES (1, 2, 1, 1546300900000, 'u0ann');
INSERT INTO ZUSER VALUES (1, 8, 1, 'u0ann', 'Ann');
INSERT INTO ZMESSAGE VALUES (1, 4, 1, 1, 1, 0, 1546300800000, '9001', 'Hello'), (2, 4, 1, 1, NULL, 0, 1546300850000, '9002', 'Hi Ann'), (3, 4, 1, 1, 1, 1, 1546300900000, '9003', NULL);";

        static ViberThread[] LoadViber(BackupFixture fx, MobileResLoadWay way = MobileResLoadWay.Normal)
        {
            ViberManager manager = fx.Open().ViberManager;
            Assert.True(manager.Threads.Load(way, null, null).WaitTaskDone());
            return manager.Threads.Cast<ViberThread>().ToArray();
        }

        internal static LineManager OpenLine(BackupFixture fx, string sqlExtra = "")
        {
            fx.AddPlist(LineDomain, "Library/Preferences/group.com.linecorp.line.plist", LinePlist);
            fx.AddDb(LineDomain, "Library/Application Support/PrivateStore/P_u0me/Messages/Line.sqlite", Line + sqlExtra);
            return fx.Open().LineManager;
        }

        [Fact]
        public void ViberListsChatsMessagesAttachmentsCallsAndCounts()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb(ViberDomain, ViberDb, Viber);
                string picture = fx.AddFile("AppDomain-com.viber", "Documents/Attachments/a.jpg", new byte[] { 0xFF, 0xD8 });
                ViberThread[] threads = LoadViber(fx);

                Assert.Equal(new[] { "+15550000002" }, threads[0].Numbers);
                Assert.Equal("Bob reply", threads[0].Snippet);
                ViberThread ann = threads[1];
                Assert.Equal(new[] { "Hi there", "Photos" }, ann.Items.Cast<ViberMsgItem>().Select(m => m.Body));
                Assert.Equal("+15550000001", ann.Items[0].Number);
                ViberAttachment[] files = ann.Items[1].Attachments.Cast<ViberAttachment>().ToArray();
                Assert.Equal(new[] { "a.jpg", "b.mp4" }, files.Select(a => a.FileName));
                Assert.Equal(new[] { picture, null }, files.Select(a => a.LocalPath));
                Assert.Equal(new[] { MediaType.Image, MediaType.Video }, files.Select(a => a.MediaType).ToArray());
                Assert.Equal(new DateTime(2020, 1, 6, 10, 40, 0, DateTimeKind.Utc), ann.Items[0].Time.ToUniversalTime());
                Assert.Equal(4, ann.Owner.MsgCount);

                ViberCallLogList calls = ann.Owner.CallLogs;
                Assert.True(calls.Load(null, null).WaitTaskDone());
                Assert.Equal(new[] { CallType.Incoming, CallType.Outgoing, CallType.Missed }, calls.Select(c => c.CallType).ToArray());
                Assert.Equal("+15550000002", calls[1].Number);
                Assert.Equal(TimeSpan.FromSeconds(65), calls[0].Duration);

                Assert.True(ann.Owner.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(4, ann.Owner.Threads.StatItem.Count);
            }
        }

        [Fact]
        public void ViberCallSaveReportsTheCallAndTheCallersState()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb(ViberDomain, ViberDb, Viber);
                ViberManager manager = fx.Open().ViberManager;
                Assert.True(manager.CallLogs.Load(null, null).WaitTaskDone());
                ViberCallItem call = manager.CallLogs[2];
                call.Delete();
                object saved = null, state = null;
                call.Save((s, e) => saved = e.Item, null);
                manager.CallLogs.Save((s, e) => state = e.UserState, "mine");
                Assert.True(manager.Commit().WaitTaskDone());
                Assert.Equal(new object[] { call, "mine" }, new[] { saved, state });
            }
        }

        [Fact]
        public void ViberLoadWithDeletedRecoversChatsMessagesAndCalls()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb(ViberDomain, ViberDb, Viber + "PRAGMA secure_delete=0; DELETE FROM ZVIBERMESSAGE WHERE Z_PK IN (1, 3, 4); DELETE FROM ZCONVERSATION WHERE Z_PK = 2; DELETE FROM ZRECENT WHERE Z_PK = 2;");
                ViberThread[] threads = LoadViber(fx, MobileResLoadWay.LoadDeletedData);

                Assert.Equal(2, threads.Length);
                Assert.Equal(new[] { "Photos", "Hi there" }, threads[0].Items.Cast<ViberMsgItem>().Select(m => m.Body));
                Assert.Equal(2, threads[1].Id);
                Assert.Equal(new[] { "+15550000002" }, threads[1].Numbers);
                Assert.Equal(new[] { "Bob reply", "Bob text" }, threads[1].Items.Cast<ViberMsgItem>().Select(m => m.Body).OrderBy(b => b, StringComparer.Ordinal));

                ViberCallLogList calls = threads[0].Owner.CallLogs;
                Assert.True(calls.Load(MobileResLoadWay.LoadDeletedData, null, null).WaitTaskDone());
                Assert.Equal(new[] { "+15550000001", "+15550000001", "+15550000002" }, calls.Select(c => c.Number));
                Assert.Equal(CallType.Outgoing, calls[2].CallType);
            }
        }

        [Fact]
        public void LineFindsTheAccountDatabaseAndListsChatsMessagesAttachments()
        {
            using (var fx = new BackupFixture())
            {
                string picture = fx.AddFile(LineDomain, "Library/Application Support/PrivateStore/P_u0me/Message Attachments/u0ann/9003", new byte[] { 0xFF, 0xD8 });
                LineManager manager = OpenLine(fx);
                Assert.True(manager.Threads.Load(null, null).WaitTaskDone());

                LineThread chat = manager.Threads[0];
                Assert.Equal("u0ann", chat.UID);
                Assert.Equal(new[] { "u0ann", null, "u0ann" }, chat.Items.Cast<LineMsgItem>().Select(m => m.Number));
                Assert.Equal("Hi Ann", chat.Items[1].Body);
                Assert.Equal(new DateTime(2019, 1, 1, 0, 0, 50, DateTimeKind.Utc), chat.Items[1].Time.ToUniversalTime());
                LineAttachment image = chat.Items[2].Attachments[0];
                Assert.Equal(MediaType.Image, image.MediaType);
                Assert.Equal(picture, image.LocalPath);
                Assert.Equal(3, manager.MsgCount);
            }
        }

        [Fact]
        public void LineLoadWithDeletedAddsDeletedMessages()
        {
            using (var fx = new BackupFixture())
            {
                LineManager manager = OpenLine(fx, "PRAGMA secure_delete=0; DELETE FROM ZMESSAGE WHERE Z_PK = 1;");
                Assert.True(manager.Threads.Load(MobileResLoadWay.LoadDeletedData, null, null).WaitTaskDone());

                Assert.Equal(new[] { "Hi Ann", null, "Hello" }, manager.Threads[0].Items.Cast<LineMsgItem>().Select(m => m.Body));
                Assert.Equal("u0ann", manager.Threads[0].Items[2].Number);
            }
        }

        [Fact]
        public void BackupWithoutTheAppsLoadsNothing()
        {
            using (var fx = new BackupFixture())
            {
                iCloudDevice device = fx.Open();
                Assert.False(device.ViberManager.Threads.Load(null, null).WaitTaskDone());
                Assert.False(device.ViberManager.CallLogs.Load(null, null).WaitTaskDone());
                Assert.False(device.LineManager.Threads.Load(null, null).WaitTaskDone());
                Assert.Equal(0, device.ViberManager.MsgCount);
                Assert.Equal(0, device.LineManager.MsgCount);
            }
        }
    }
}
