using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class WeChatKikTests
    {
        static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0, 0, 0, 0, 0, 0, 0 };
        const string WeChat = "AppDomain-com.tencent.xin";
        const string KikGroup = "AppDomainGroup-group.com.kik.chat";

        static string Md5(string text)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        static string Chat(string user)
        {
            return "CREATE TABLE Chat_" + Md5(user) + " (TableVer INTEGER, MesLocalID INTEGER PRIMARY KEY, MesSvrID INTEGER, CreateTime INTEGER, Message TEXT,"
                + " Status INTEGER, ImgStatus INTEGER, Type INTEGER, Des INTEGER);";
        }

        // Account wxid_me: a chat with Bob (a text, a picture), a group chat with a message from Ann.
        static void AddWeChat(BackupFixture fx)
        {
            string dir = "Documents/" + Md5("wxid_me");
            fx.AddDb(WeChat, dir + "/DB/MM.sqlite", @"
CREATE TABLE Friend (UsrName TEXT, NickName TEXT, Uin INTEGER, Email TEXT, Mobile TEXT, Sex INTEGER, Type INTEGER, ConRemark TEXT, certificationFlag INTEGER, encodeUserName TEXT);
CREATE TABLE Friend_Ext (UsrName TEXT, ConStrRes1 TEXT, ConStrRes2 TEXT);
INSERT INTO Friend (UsrName, NickName, Type, ConRemark, certificationFlag, encodeUserName) VALUES ('wxid_bob', 'Bob', 3, NULL, 0, 'v1_bob'), ('123@chatroom', 'Team', 2, NULL, 0, NULL);
INSERT INTO Friend_Ext VALUES ('wxid_bob', NULL, '<HeadImgUrl>http://img/bob</HeadImgUrl><HeadImgHDUrl>http://img/bob_hd</HeadImgHDUrl>');
" + Chat("wxid_bob") + Chat("123@chatroom") + @"
INSERT INTO Chat_" + Md5("wxid_bob") + @" VALUES (1, 1, 11, 1500000000, 'Hi', 4, 0, 1, 1), (1, 2, 12, 1500000100, '<img/>', 2, 2, 3, 0);
INSERT INTO Chat_" + Md5("123@chatroom") + @" VALUES (1, 1, 21, 1500000200, 'wxid_ann:
Hello team', 4, 0, 1, 1);");
            fx.AddPlist(WeChat, dir + "/mmsetting.archive", @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict><key>$archiver</key><string>NSKeyedArchiver</string>
<key>$top</key><dict><key>root</key><dict><key>CF$UID</key><integer>1</integer></dict></dict>
<key>$objects</key><array><string>$null</string>
<dict><key>UsrName</key><dict><key>CF$UID</key><integer>2</integer></dict><key>NickName</key><dict><key>CF$UID</key><integer>3</integer></dict>
<key>BindMobile</key><dict><key>CF$UID</key><integer>4</integer></dict></dict>
<string>wxid_me</string><string>Me</string><string>+8613800000000</string></array></dict></plist>");
            fx.AddFile(WeChat, dir + "/Img/" + Md5("wxid_bob") + "/2.pic", Jpeg);
        }

        [Fact]
        public void WeChatLoadsAccountChatsMessagesAttachmentsAndContacts()
        {
            using (var fx = new BackupFixture())
            {
                AddWeChat(fx);
                WeChatManager manager = fx.Open().WeChatManager;
                Assert.True(manager.Threads.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "wxid_me", "Me", "+8613800000000" }, new[] { manager.Account.Id, manager.Account.Name, manager.Account.PhoneNumber });
                Assert.Equal("Documents/" + Md5("wxid_me"), manager.AccountDir);
                WeChatThread[] threads = manager.Threads.Cast<WeChatThread>().ToArray();
                Assert.Equal(new[] { "123@chatroom", "wxid_bob" }, threads.Select(t => t.Id));
                Assert.Equal(new[] { "Team", "Bob" }, threads.Select(t => t.Name));
                WeChatMsgItem group = threads[0].Items[0];
                Assert.Equal(new[] { "wxid_ann", "Hello team" }, new[] { group.Number, group.Body });
                WeChatThread bob = threads[1];
                Assert.Equal(new[] { "http://img/bob", "http://img/bob_hd" }, bob.HeadImage);
                Assert.Equal(new[] { "wxid_bob", "wxid_me" }, bob.Items.Cast<WeChatMsgItem>().Select(i => i.Number));
                WeChatAttachment picture = bob.Items[1].Attachments.Cast<WeChatAttachment>().Single();
                Assert.Equal(MediaType.Image, picture.MediaType);
                Assert.Equal(Jpeg.Length, picture.LocalFileSize);
                Assert.True(bob.Items[1].Attachments.Load(null, null).WaitTaskDone());
                Assert.Equal(picture.LocalPath, bob.Items[1].Attachments.Cast<WeChatAttachment>().Single().LocalPath);
                Assert.Equal(3, manager.MsgCount);

                Assert.True(manager.Contacts.Load(null, null).WaitTaskDone());
                Assert.Equal("v1_bob", manager.Contacts.Find("wxid_bob").EncodeUserName);
                Assert.Equal("Bob", manager.Contacts.Find("wxid_bob").Account);

                Assert.True(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(3, manager.Threads.StatItem.Count);
            }
        }

        // Two chats (Bob: received text + sent picture; a group: Ann's message); account from the app's preferences.
        [Fact]
        public void KikLoadsAccountChatsMessagesAndAttachments()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb(KikGroup, "cores/private/A1/kik.sqlite", @"
CREATE TABLE ZKIKUSER (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZUSERNAME VARCHAR, ZDISPLAYNAME VARCHAR, ZJID VARCHAR);
CREATE TABLE ZKIKCHAT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZUSER INTEGER, ZLASTMESSAGE INTEGER);
CREATE TABLE ZKIKMESSAGE (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZCHAT INTEGER, ZUSER INTEGER, ZTYPE INTEGER, ZSTATE INTEGER, ZBODY VARCHAR, ZTIMESTAMP TIMESTAMP, ZRECEIVEDTIMESTAMP TIMESTAMP);
CREATE TABLE ZKIKATTACHMENT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZMESSAGE INTEGER, ZCONTENT VARCHAR);
INSERT INTO ZKIKUSER VALUES (1, 1, 'bob', 'Bob B', 'bob@talk.kik.com'), (2, 1, 'ann', 'Ann', 'ann@talk.kik.com'), (3, 1, 'team_g', 'Team', NULL);
INSERT INTO ZKIKCHAT VALUES (1, 2, 1, 2), (2, 2, 3, 3);
INSERT INTO ZKIKMESSAGE VALUES (1, 3, 1, 1, 1, 0, 'Hi', 500000000, 500000000), (2, 3, 1, 1, 2, 0, NULL, 500000100, 500000100), (3, 3, 2, 2, 4, 0, 'Hello team', 500000200, 500000200);
INSERT INTO ZKIKATTACHMENT VALUES (1, 4, 2, 'c0ffee');");
                string file = fx.AddFile(KikGroup, "cores/private/A1/attachments/c0ffee", Jpeg);
                fx.AddPlist("AppDomain-com.kik.chat", "Library/Preferences/com.kik.chat.plist", @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict><key>kik.user.username</key><string>me_kik</string><key>kik.user.email</key><string>me@example.com</string>
<key>kik.user.firstname</key><string>Jo</string><key>kik.user.lastname</key><string>Doe</string></dict></plist>");
                KikManager manager = fx.Open().KikManager;
                Assert.True(manager.Threads.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "me_kik", "me@example.com", "DoeJo" }, new[] { manager.Account.UserName, manager.Account.Email, manager.Account.FullName });
                KikThread[] threads = manager.Threads.Cast<KikThread>().ToArray();
                Assert.Equal(new[] { "Team", "Bob B" }, threads.Select(t => t.Name));
                Assert.Equal("Hello team", threads[0].Snippet);
                Assert.Equal(new[] { "ann" }, threads[0].Items.Cast<KikMsgItem>().Select(i => i.Number));
                KikThread bob = threads[1];
                Assert.Equal(new[] { "bob", "me_kik" }, bob.Items.Cast<KikMsgItem>().Select(i => i.Number));
                KikAttachment picture = bob.Items[1].Attachments.Cast<KikAttachment>().Single();
                Assert.Equal(new object[] { MediaType.Image, "image/jpeg", file }, new object[] { picture.MediaType, picture.MimeType, picture.LocalPath });
                Assert.Equal(3, manager.MsgCount);

                Assert.True(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(3, manager.Threads.StatItem.Count);
            }
        }

        [Fact]
        public void BackupWithoutTheAppsLoadsNothing()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/SMS/sms.db", "CREATE TABLE message (ROWID INTEGER PRIMARY KEY);");
                iCloudDevice device = fx.Open();
                Assert.False(device.WeChatManager.Threads.Load(null, null).WaitTaskDone());
                Assert.False(device.WeChatManager.Contacts.Load(null, null).WaitTaskDone());
                Assert.Equal(0, device.WeChatManager.MsgCount);
                Assert.False(device.KikManager.Threads.Load(null, null).WaitTaskDone());
                Assert.False(device.KikManager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(0, device.KikManager.MsgCount);
            }
        }
    }
}
