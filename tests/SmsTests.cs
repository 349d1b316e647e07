using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class SmsTests
    {
        static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF };
        const string SmsDb = "Library/SMS/sms.db";

        // iOS 6+: an SMS chat and an iMessage chat with the same number (one conversation), a group chat, a chat with an e-mail handle.
        internal const string Ios6 = @"
CREATE TABLE handle (ROWID INTEGER PRIMARY KEY, id TEXT, country TEXT, service TEXT, uncanonicalized_id TEXT);
CREATE TABLE chat (ROWID INTEGER PRIMARY KEY, guid TEXT, style INTEGER, account_id TEXT, properties BLOB, chat_identifier TEXT, service_name TEXT, room_name TEXT, account_login TEXT, group_id TEXT);
CREATE TABLE chat_handle_join (chat_id INTEGER, handle_id INTEGER);
CREATE TABLE message (ROWID INTEGER PRIMARY KEY, guid TEXT, text TEXT, handle_id INTEGER, subject TEXT, attributedBody BLOB, service TEXT, account TEXT, error INTEGER,
 date INTEGER, is_delivered INTEGER, is_finished INTEGER, is_from_me INTEGER, is_sent INTEGER, is_read INTEGER, item_type INTEGER DEFAULT 0);
CREATE TABLE chat_message_join (chat_id INTEGER, message_id INTEGER);
CREATE TABLE attachment (ROWID INTEGER PRIMARY KEY, guid TEXT, created_date INTEGER, start_date INTEGER, filename TEXT, mime_type TEXT, transfer_state INTEGER, transfer_name TEXT, total_bytes INTEGER);
CREATE TABLE message_attachment_join (message_id INTEGER, attachment_id INTEGER);
INSERT INTO handle VALUES (1, '+15551234567', 'us', 'SMS', '5551234567'), (2, '+15550000002', 'us', 'iMessage', NULL), (3, 'bob@example.com', 'us', 'iMessage', NULL);
INSERT INTO chat VALUES (1, 'SMS;-;+15551234567', 45, 'A1', NULL, '+15551234567', 'SMS', NULL, 'E:', 'G1'), (2, 'iMessage;-;+15551234567', 45, 'A2', NULL, '+15551234567', 'iMessage', NULL, 'me@icloud.com', 'G2'),
 (3, 'iMessage;+;chat42', 43, 'A2', NULL, 'chat42', 'iMessage', 'chat42', 'me@icloud.com', 'G3'), (4, 'iMessage;-;bob@example.com', 45, 'A2', NULL, 'bob@example.com', 'iMessage', NULL, 'me@icloud.com', 'G4');
INSERT INTO chat_handle_join VALUES (1, 1), (2, 1), (3, 1), (3, 2), (4, 3);
INSERT INTO message (ROWID, guid, text, handle_id, service, error, date, is_from_me, is_sent, is_read) VALUES
 (1, 'M1', 'Hi', 1, 'SMS', 0, 600000000, 0, 0, 1), (2, 'M2', char(65532) || 'Look', 1, 'iMessage', 0, 600000100, 1, 1, 1),
 (3, 'M3', 'Group hi', 2, 'iMessage', 0, 600000200, 0, 0, 0), (4, 'M4', 'Yo', 3, 'iMessage', 0, 600000300, 0, 0, 1);
INSERT INTO chat_message_join VALUES (1, 1), (2, 2), (3, 3), (4, 4);
INSERT INTO attachment VALUES (1, 'AT1', 600000100, 600000100, '~/Library/SMS/Attachments/ab/01/IMG_1.jpg', 'image/jpeg', 5, 'IMG_1.jpg', 3);
INSERT INTO message_attachment_join VALUES (2, 1);";

        // iOS 4 tables; iOS 5 adds the madrid_* columns and tables. The MMS of message 2: a picture and a text piece.
        const string Ios4 = @"
CREATE TABLE message (ROWID INTEGER PRIMARY KEY, address TEXT, date INTEGER, text TEXT, flags INTEGER, group_id INTEGER, subject TEXT, read INTEGER{0});
CREATE TABLE msg_group (ROWID INTEGER PRIMARY KEY, type INTEGER, newest_message INTEGER, unread_count INTEGER, hash INTEGER);
CREATE TABLE group_member (ROWID INTEGER PRIMARY KEY, group_id INTEGER, address TEXT, country TEXT);
CREATE TABLE msg_pieces (ROWID INTEGER PRIMARY KEY, message_id INTEGER, data BLOB, part_id INTEGER, preview_part INTEGER, content_type TEXT, height INTEGER,
 version INTEGER, flags INTEGER, content_id INTEGER, content_loc TEXT, headers BLOB);
INSERT INTO msg_group VALUES (1, 0, 2, 0, 0), (2, 1, 3, 0, 0), (3, 0, 4, 0, 0);
INSERT INTO group_member VALUES (1, 1, '+15551234567', 'us'), (2, 2, '+15551234567', 'us'), (3, 2, '+15550000002', 'us'), (4, 3, '+15550000003', 'us');
INSERT INTO message (ROWID, address, date, text, flags, group_id, read) VALUES (1, '+15551234567', 1300000000, 'Hi', 2, 1, 1),
 (2, '+15551234567', 1300000100, NULL, 3, 1, 1), (3, '+15550000002', 1300000200, 'Group hi', 0, 2, 0), (4, '+15550000003', 1300000300, 'Yo', 2, 3, 1);
INSERT INTO msg_pieces VALUES (1, 2, NULL, 0, 1, 'image/jpeg', 0, 1, 0, 1, 'IMG_1.jpg', NULL), (2, 2, X'4C6F6F6B', 1, -1, 'text/plain', 0, 1, 4, 2, 'text_0002.txt', NULL);";

        // The madrid chat has ROWID 1, as msg_group 1 (both tables number from 1).
        const string Ios5 = @"
CREATE TABLE madrid_chat (ROWID INTEGER PRIMARY KEY, style INTEGER, state INTEGER, account_id TEXT, properties BLOB, chat_identifier TEXT, service_name TEXT,
 guid TEXT, room_name TEXT, account_login TEXT, participants BLOB);
CREATE TABLE madrid_attachment (ROWID INTEGER PRIMARY KEY, attachment_guid TEXT, created_date INTEGER, start_date INTEGER, filename TEXT, uti_type TEXT,
 mime_type TEXT, transfer_state INTEGER, is_incoming INTEGER, message_id INTEGER);
INSERT INTO madrid_chat VALUES (1, 45, 3, 'A2', NULL, 'bob@example.com', 'Madrid', '-BOB@EXAMPLE.COM', NULL, 'me@icloud.com', NULL);
INSERT INTO message (ROWID, date, text, flags, group_id, read, madrid_handle, madrid_service, madrid_flags, is_madrid) VALUES
 (5, 320000400, 'Hey Bob', 0, 0, 1, 'bob@example.com', 'Madrid', 12289, 1);";

        const string Ios5Columns = ", madrid_attributedBody BLOB, madrid_handle TEXT, madrid_roomname TEXT, madrid_service TEXT, madrid_account TEXT, madrid_flags INTEGER,"
            + " madrid_attachmentInfo BLOB, madrid_error INTEGER, is_madrid INTEGER DEFAULT 0, madrid_date_read INTEGER, madrid_date_delivered INTEGER";

        // John (+15551234567) in the address book, for the conversation names.
        static void AddAddressBook(BackupFixture fx)
        {
            fx.AddDb("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb", @"
CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First, Last, Middle, FirstPhonetic, MiddlePhonetic, LastPhonetic, Organization, Department, Note, Kind,
 Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate, ModificationDate, ExternalIdentifier, StoreID, DisplayName,
 ExternalModificationTag, ExternalUUID, FirstSortSection, LastSortSection, FirstSortLanguageIndex, LastSortLanguageIndex, PersonLink, ImageURI, IsPreferredName);
CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, Type, ConstraintsPath, ExternalModificationTag, ExternalSyncTag);
CREATE TABLE ABGroup (ROWID INTEGER PRIMARY KEY, Name, ExternalIdentifier, StoreID, ExternalUUID, ExternalModificationTag);
CREATE TABLE ABGroupMembers (UID INTEGER PRIMARY KEY, group_id, member_type, member_id);
CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id, property, identifier, label, value);
CREATE TABLE ABMultiValueLabel (value);
CREATE TABLE ABMultiValueEntry (parent_id, key, value);
CREATE TABLE ABMultiValueEntryKey (value);
INSERT INTO ABPerson (ROWID, First, Last) VALUES (1, 'John', 'Appleseed');
INSERT INTO ABMultiValue VALUES (1, 1, 3, 0, NULL, '+15551234567');");
            fx.AddDb("HomeDomain", "Library/AddressBook/AddressBookImages.sqlitedb", "CREATE TABLE ABThumbnailImage (record_id, format, data); CREATE TABLE ABFullSizeImage (record_id, crop_x, data);");
        }

        // The picture of message 2, in folders that do not follow from its id, after its preview.
        static string AddPart(BackupFixture fx)
        {
            fx.AddFile("MediaDomain", "Library/SMS/Parts/a5/14/2-0-preview.jpg", new byte[2]);
            return fx.AddFile("MediaDomain", "Library/SMS/Parts/a5/14/2-0.jpg", Jpeg);
        }

        static SMSManager LoadThreads(BackupFixture fx, bool success = true)
        {
            SMSManager manager = fx.Open().SMSManager;
            Assert.Equal(success, manager.Threads.Load(null, null).WaitTaskDone());
            return manager;
        }

        static SmsThread Thread(SMSManager manager, string number)
        {
            return Threads(manager).Single(t => t.Numbers.SequenceEqual(new[] { number }));
        }

        // The lists are also IEnumerable<IMsgThread> / <IMsgItem>, so LINQ needs the item type.
        static SmsThread[] Threads(SMSManager manager)
        {
            return manager.Threads.Cast<SmsThread>().ToArray();
        }

        static string[] Bodies(SmsItemList items)
        {
            return items.Cast<SmsItem>().Select(i => i.Body).ToArray();
        }

        // Checks the picture (mapped to its backup file) and the text part of message 2.
        static void CheckParts(SmsItem item, string picture)
        {
            Assert.Equal(2, item.Attachments.Count);
            Attachment image = item.Attachments[0];
            Assert.True(image.IsFile);
            Assert.Equal(MediaType.Image, image.MediaType);
            Assert.Equal(picture, image.LocalPath);
            Assert.Equal("Look", item.Attachments[1].Title);
            Assert.False(item.Attachments[1].IsFile);
        }

        [Fact]
        public void Ios6MergesChatsAndLoadsMessagesAttachmentsAndStats()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", SmsDb, Ios6);
                string picture = fx.AddFile("MediaDomain", "Library/SMS/Attachments/ab/01/IMG_1.jpg", Jpeg);
                AddAddressBook(fx);
                SMSManager manager = LoadThreads(fx);

                Assert.Equal(new[] { "bob@example.com", "John Appleseed, +15550000002", "John Appleseed" }, Threads(manager).Select(t => t.Name));
                SmsThread john = Thread(manager, "+15551234567");
                Assert.Equal(new[] { "Hi", "Look" }, Bodies(john.Items));
                Assert.Equal(SmsSendState.Sent, john.Items[1].SendState);
                CheckParts(john.Items[1], picture);
                Assert.Equal(new[] { "+15551234567", "+15550000002" }, Threads(manager).Single(t => t.RoomName == "chat42").Numbers);
                Assert.Equal(SmsType.IM, Thread(manager, "bob@example.com").SmsType);
                Assert.Equal(4, manager.SMSCount);

                Assert.True(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(4, manager.Threads.StatItem.Count);
                Assert.Equal(3, manager.Threads.StatItem.Size);
            }
        }

        [Fact]
        public void Ios6LoadsAllMessages()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", SmsDb, Ios6);
                SMSManager manager = fx.Open().SMSManager;
                Assert.True(manager.AllSms.Load(null, null).WaitTaskDone());
                Assert.Equal(new[] { "Hi", "Look", "Group hi", "Yo" }, Bodies(manager.AllSms));
                Assert.Equal(4, manager.SMSCount);
            }
        }

        [Fact]
        public void Ios5ReadsSmsGroupsMmsPiecesAndMadridChats()
        {
            using (var fx = new BackupFixture("5.1.1"))
            {
                fx.AddDb("HomeDomain", SmsDb, string.Format(Ios4, Ios5Columns) + Ios5);
                string picture = AddPart(fx);
                SMSManager manager = LoadThreads(fx);

                Assert.Equal(4, manager.Threads.Count);
                SmsThread john = Thread(manager, "+15551234567");
                CheckParts(john.Items[1], picture);
                Assert.Equal(SmsType.MMS, john.Items[1].SmsType);
                SmsThread bob = Threads(manager).Single(t => t.RoomName == "bob@example.com");
                Assert.True(bob.IsMadrid);
                Assert.Equal(new[] { "Hey Bob" }, Bodies(bob.Items));

                Assert.True(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(5, manager.Threads.StatItem.Count);
                Assert.Equal(3, manager.Threads.StatItem.Size);
            }
        }

        [Fact]
        public void Ios5StatsSkipAttachmentWithoutFile()
        {
            using (var fx = new BackupFixture("5.1.1"))
            {
                fx.AddDb("HomeDomain", SmsDb, string.Format(Ios4, Ios5Columns) + Ios5 + "INSERT INTO madrid_attachment (ROWID, filename) VALUES (1, NULL);");
                AddPart(fx);
                Assert.True(LoadThreads(fx).Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
            }
        }

        [Fact]
        public void Ios4ReadsGroupsAndMmsPieces()
        {
            using (var fx = new BackupFixture("4.3"))
            {
                fx.AddDb("HomeDomain", SmsDb, string.Format(Ios4, ""));
                string picture = AddPart(fx);
                SMSManager manager = LoadThreads(fx);

                Assert.Equal(3, manager.Threads.Count);
                SmsThread john = Thread(manager, "+15551234567");
                Assert.Equal(SmsSendState.Received, john.Items[0].SendState);
                Assert.Equal(SmsSendState.Sent, john.Items[1].SendState);
                CheckParts(john.Items[1], picture);
                Assert.Equal(3, Threads(manager).Single(t => t.Numbers.Length == 2).Items[0].Id);

                Assert.True(manager.AllSms.Load(null, null).WaitTaskDone());
                Assert.Equal(4, manager.AllSms.Count);
                Assert.True(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
                Assert.Equal(3, manager.Threads.StatItem.Size);
            }
        }

        [Fact]
        public void RecoveryAddsDeletedMessages()
        {
            using (var fx = new BackupFixture("4.3"))
            {
                // With secure_delete off the deleted row stays in the page, as on the phone.
                fx.AddDb("HomeDomain", SmsDb, "PRAGMA secure_delete = OFF;" + string.Format(Ios4, "") + "DELETE FROM message WHERE ROWID = 1;");
                SMSManager manager = fx.Open().SMSManager;
                Assert.True(manager.Threads.Load(MobileResLoadWay.Recovery, null, null).WaitTaskDone());
                SmsThread recovered = Threads(manager).Single(t => t.Id == 1);
                Assert.Equal(new[] { "+15551234567" }, recovered.Numbers);
                Assert.Equal(new[] { null, "Hi" }, Bodies(recovered.Items));
                Assert.Equal(SmsSendState.Received, recovered.Items[1].SendState);
            }
        }

        [Fact]
        public void BackupWithoutSmsDbHasNoData()
        {
            using (var fx = new BackupFixture())
            {
                SMSManager manager = LoadThreads(fx, false);
                Assert.Equal(SyncState.NoData, manager.Threads.SyncState);
                Assert.Empty(manager.Threads);
                Assert.False(manager.Threads.GetLoadStatTask(null, null).Start().WaitTaskDone());
            }
        }
    }
}
