/*
 * Reads an iOS SQLite message database that holds plain SMS/MMS data (msg_group, group_member,
 * message, msg_pieces) and Madrid data (madrid_chat, madrid_attachment, and message rows with
 * is_madrid set). It also builds row images for those tables. On the read side, the SQL constants
 * run through SqliteHelper into the DB*Record classes. Their Fill methods turn raw epochs, flag
 * integers and plists into IOSThreadRecord and IOSSmsRecord objects, and GetThreads merges SMS and
 * Madrid rows that share a key. On the write side, the *Table classes encode SmsThread, SmsItem
 * and Attachment objects the other way, and ChatTable and MessageTable share the owner's account
 * login and id fields. The static constructor registers the custom SQL functions before the first
 * instance creates its SqliteHelper.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml.Serialization;
    using System.Threading;
    using System.Data.SQLite;
    using System.Linq;
    using ZALRELIN.Common;
    using ZALRELIN.Common.Data;
    using ZALRELIN.Serialization;
    using ZALRELIN.Device.Base;
    using ZALRELIN.Device.IOS;


    internal sealed partial class SMSDB5 : ISMSDB, IDisposable
    {
        #region SQLiteFunction
        /// <summary>
        /// Scalar SQL function named read. SQL run on a connection where it is registered can call
        /// read(x) and get x converted to an int; a call with no argument returns 33.
        /// </summary>
        [SQLiteFunction(Name = "read", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class read : SQLiteFunction
        {
            /// <summary>
            /// Convert.ToInt32 throws on a value it cannot convert, such as non-numeric text, and
            /// nothing here catches it, unlike before_delete_attachment_path below.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (args.Length < 1)
                {
                    return 33;
                }
                else
                {
                    return Convert.ToInt32(args[0]);
                }
            }
        }

        /// <summary>
        /// Scalar SQL function delete_attachment_path(x). It hands its argument back as a string,
        /// or an empty string when called with no argument, and does no file work itself.
        /// </summary>
        [SQLiteFunction(Name = "delete_attachment_path", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class delete_attachment_path : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 1)
                {
                    return string.Empty;
                }
                return Convert.ToString(args[0]);
            }
        }

        /// <summary>
        /// Two-argument SQL predicate that is true only when the first argument converts to an
        /// integer above zero and the second argument's text is non-empty. For example, (1,
        /// 'a.jpg') gives true, while (0, 'a.jpg') and (1, '') give false.
        /// </summary>
        [SQLiteFunction(Name = "before_delete_attachment_path", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class before_delete_attachment_path : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                bool result = true;
                if (args.Length < 2)
                {
                    return false;
                }
                // Conversion errors, such as a non-numeric first argument or a null second
                // argument whose ToString throws, land in the catch and become false rather than
                // an SQL error.
                try
                {
                    int is_madrid = Convert.ToInt32(args[0]);
                    if (string.IsNullOrEmpty(args[1].ToString()) || is_madrid <= 0)
                    {
                        result = false;
                    }
                }
                catch
                {
                    result = false;
                }
                return result;
            }
        }
        #endregion

        #region Enum
        /// <summary>
        /// Values of message.madrid_flags for rows with is_madrid set, built from single bits: bit
        /// 12 (0x1000) and bit 0 in the received values, bit 15 (0x8000) in most sent values, bit
        /// 16 in the Link values and bit 13 in Read. Worked values: Unread = 0x1001 = 4097, the
        /// number the threads query counts as unread; Read = 0x3001 = 12289; Sent = 0x9005 = 36869;
        /// SentError = 5.
        /// </summary>
        public enum MadridFlags
        {
            None = 0,
            Read = (1 << 13 | 1 << 12 | 0x01),
            ReadLink = (0x01 << 16 | 1 << 13 | 1 << 12 | 0x01),
            Unread = (1 << 12 | 0x01),
            UnreadLink = (0x01 << 16 | 1 << 12 | 0x01),

            Sent = (1 << 15) | (1 << 12) | 0x05,
            Sent2 = (1 << 15) | (1 << 13) | (1 << 12) | 0x05,
            Sent3 = (1 << 15) | 0x05,
            SentLink = (1 << 15) | (1 << 13) | (1 << 12) | 0x0D,
            SentLink2 = (1 << 16) | (1 << 15) | (1 << 12) | 0x05,

            SentError = 0x05,
            SentLinkError = (1 << 16) | 0x05
        }
        /// <summary>
        /// Values of message.flags for plain SMS rows. None and UnRead share the value 0, so a
        /// switch case on None also catches UnRead. Worked values: Read = 2, Sent = 3, Sent5 = 5,
        /// SentError = 0x21 = 33, SentError2 = 0x23 = 35, SentAsText = 0x4003 = 16387.
        /// </summary>
        public enum SMSFlags
        {
            None = 0,
            UnRead = 0,
            Read = (1 << 1),
            Sent = (1 << 1) | (1 << 0),
            Sent5 = (1 << 2) | (1 << 0),

            SentError = 0x21,
            SentError2 = 0x23,

            SentAsText = (0x01 << 14 | 0x03)
        }
        #endregion

        #region DB Record
        /// <summary>
        /// One row of SMSThreadsQuerySql, whose column aliases equal these field names. The same
        /// shape carries SMS group rows (is_madrid false, number set to the joined addresses) and
        /// Madrid chat rows (is_madrid true, with properties and participants from madrid_chat).
        /// </summary>
        internal class DBThreadRecord
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int msgcount;
            [Obfuscation]
            public int unread_count;
            [Obfuscation]
            public int lastmsgid;
            [Obfuscation]
            public string number;
            [Obfuscation]
            public string text;
            [Obfuscation]
            public bool is_madrid;
            [Obfuscation]
            public long date;
            [Obfuscation]
            public string room_name;
            [Obfuscation]
            public byte[] participants;
            [Obfuscation]
            public byte[] properties;
            [Obfuscation]
            public string account_id;
            [Obfuscation]
            public string account_login;
            /// <summary>
            /// Copies the row into an IOSThreadRecord. It converts the raw date by the epoch of the
            /// row's kind and derives the participant list and the read flag.
            /// </summary>
            public void Fill(IOSThreadRecord record)
            {
                record.id = this.id;
                record.msgcount = this.msgcount;
                record.unreadcount = this.unread_count;
                record.snippet = this.text;
                record.ismadrid = this.is_madrid;
                // Madrid dates go through DateTimeFrom2001 and SMS dates through DateTimeFrom1970,
                // which matches MessageTable writing date with ToEpoch2001 for iMessage rows and
                // ToEpoch1970 for SMS rows.
                if (this.is_madrid)
                {
                    record.time = DateTimeUtils.DateTimeFrom2001(this.date);
                }
                else
                {
                    record.time = DateTimeUtils.DateTimeFrom1970(this.date);
                }
                // A thread counts as read only when its unread_count is 0.
                record.read = this.unread_count == 0;
                record.roomName = this.room_name;
                record.accountId = this.account_id;
                record.accountLogin = this.account_login;
                // Numbers come from the first source that exists. The first is the ';'-joined
                // number string built by group_concat in the SMS query, so '111;222' gives two
                // numbers. The second is the participants plist array of a Madrid chat that has a
                // room name. The last is the room name alone. If the participants plist does not
                // parse to an array, numbers keeps its previous value.
                if (!string.IsNullOrEmpty(this.number))
                {
                    record.numbers = this.number.Split(new char[] { ';' });
                }
                else if (!string.IsNullOrEmpty(this.room_name) && this.participants != null)
                {
                    NSPropertyList propList = PListHelper.PropFromPlist(this.participants);
                    if (propList != null && propList.ContectType == NSDataType.NSArrayType)
                    {
                        record.numbers = new string[propList.ContentArray.Count];
                        int i = 0;
                        foreach (var item in propList.ContentArray)
                        {
                            record.numbers[i] = Convert.ToString(item);
                            i++;
                        }
                    }
                }
                else
                {
                    record.numbers = new string[] { record.roomName };
                }
                // The properties plist may hold CKPlaceholderTimeSince1970Property, read as
                // seconds since 1970 with 0 as the fallback passed in. It replaces the time only
                // when the row's date is exactly 0, so a chat whose date is zero takes its time
                // from the placeholder that ChatTable writes.
                if (this.properties != null)
                {
                    NSPropertyList propList = PListHelper.PropFromPlist(this.properties);
                    if (propList.ContectType == NSDataType.NSDictionaryType)
                    {
                        double ts = propList.ContentDict.TryGetValue("CKPlaceholderTimeSince1970Property", 0d);
                        if (this.date == 0)
                        {
                            record.time = DateTimeUtils.DateTimeFrom1970(ts);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// One message row from the SMS or Madrid item queries, with field names equal to their
        /// column aliases. date_read and date_delivered are selected only by the Madrid queries,
        /// and the Madrid queries alias madrid_flags as flags, so flags holds different bit
        /// patterns depending on is_madrid.
        /// </summary>
        internal class DBSmsRecord
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public string subject;
            [Obfuscation]
            public string text;
            [Obfuscation]
            public string number;
            [Obfuscation]
            public string account;
            [Obfuscation]
            public string service;
            [Obfuscation]
            public long date;
            [Obfuscation]
            public long date_read;
            [Obfuscation]
            public long date_delivered;
            [Obfuscation]
            public bool is_read;
            [Obfuscation]
            public bool is_madrid;
            [Obfuscation]
            public int error;
			[Obfuscation]
            public int flags;
			[Obfuscation]
            public byte[] attachmentInfo;
			[Obfuscation]
            public byte[] attributedBody;
            /// <summary>
            /// Copies the row into an IOSSmsRecord and derives times, send state, read flag and
            /// message type from is_madrid, flags and service.
            /// </summary>
            public void Fill(IOSSmsRecord record)
            {
                record.id = this.id;
                record.subject = this.subject;
                record.text = this.text;
                record.number = this.number;
                // read starts from the read column and is overwritten below only for rows whose
                // flags match a known received value.
                record.read = this.is_read;
                record.error = this.error;
				record.attributedBody = this.attributedBody;
				record.attachmentInfo = this.attachmentInfo;
                if (this.is_madrid)
                {
                    record.time = DateTimeUtils.DateTimeFrom2001(this.date);
                    record.readTime = DateTimeUtils.DateTimeFrom2001(this.date_read);
                    record.deliveredTime = DateTimeUtils.DateTimeFrom2001(this.date_delivered);
                }
                else
                {
                    record.time = DateTimeUtils.DateTimeFrom1970(this.date);
                    record.readTime = DateTimeUtils.DateTimeFrom1970(this.date_read);
                    record.deliveredTime = DateTimeUtils.DateTimeFrom1970(this.date_delivered);
                }
                if (this.is_madrid)
                {
                    // Madrid flags map back to the states MessageTable writes: 4097 or the Link
                    // variant gives Received and unread, 12289 gives Received and read, the Sent
                    // values give Send, and 5 or 0x10005 gives Failed. SentLink2 and any unlisted
                    // value fall to the default, Send.
                    switch ((MadridFlags)flags)
                    {
                        case MadridFlags.Unread:
                        case MadridFlags.UnreadLink:
                            {
                                record.sendstate = SmsSendState.Received;
                                record.read = false;
                            }
                            break;
                        case MadridFlags.Read:
                        case MadridFlags.ReadLink:
                            {
                                record.sendstate = SmsSendState.Received;
                                record.read = true;
                            }
                            break;
                        case MadridFlags.Sent3:
                        case MadridFlags.Sent:
                        case MadridFlags.Sent2:
                        case MadridFlags.SentLink:
                            {
                                record.sendstate = SmsSendState.Send;
                            }
                            break;
                        case MadridFlags.SentError:
                        case MadridFlags.SentLinkError:
                            {
                                record.sendstate = SmsSendState.Failed;
                            }
                            break;
                        default:
                            {
                                record.sendstate = SmsSendState.Send;
                            }
                            break;
                    }
                }
                else
                {
                    // SMS flags: 0 gives Received and unread, 2 gives Received and read, 3 or
                    // 16387 gives Send, and 33 or 35 gives Failed. Sent5 (5) and any other value
                    // fall to the default, Send.
                    switch ((SMSFlags)flags)
                    {
                        case SMSFlags.None:
                            {
                                record.sendstate = SmsSendState.Received;
                                record.read = false;
                            }
                            break;
                        case SMSFlags.Read:
                            {
                                record.sendstate = SmsSendState.Received;
                                record.read = true;
                            }
                            break;
                        case SMSFlags.Sent:
                        case SMSFlags.SentAsText:
                            {
                                record.sendstate = SmsSendState.Send;
                            }
                            break;
                        case SMSFlags.SentError:
                        case SMSFlags.SentError2:
                            {
                                record.sendstate = SmsSendState.Failed;
                            }
                            break;
                        default:
                            record.sendstate = SmsSendState.Send;
                            break;
                    }
                }
                // The type comes from the service column alone. 'Madrid' and 'iMessage' both give
                // iMessage; 'SMS', any other text and null (a null string in a C# switch goes to
                // default) give sms.
                switch (service)
                {
                    case "SMS":
                        record.smstype = SmsType.sms;
                        break;
                    case "Madrid":
                    case "iMessage":
                        record.smstype = SmsType.iMessage;
                        break;
                    default:
                        record.smstype = SmsType.sms;
                        break;
                }
            }
        }
        internal partial class DBSmsPiecesRecord
        {
            /// <summary>
            /// These fields mirror the msg_pieces columns returned by select * in
            /// SMSMMSAttachmentQuerySql. content_id is read as an int here, while MsgPiecesTable
            /// writes it as digit text such as "1".
            /// </summary>
            [Obfuscation]
            public int id;
            [Obfuscation]
            public byte[] data;
            [Obfuscation]
            public int part_id;
            [Obfuscation]
            public int preview_part;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int version;
			[Obfuscation]
			public int flags;
			[Obfuscation]
            public string content_type;
			[Obfuscation]
            public int content_id;
			[Obfuscation]
            public string content_loc;
			[Obfuscation]
            public byte[] headers;
        }
        #endregion

        #region Table Class
        /// <summary>
        /// Row image of a madrid_chat entry built from an SmsThread. Building it also writes back
        /// into the thread: it may switch the thread to Madrid, fill empty account fields on
        /// thread.Record, generate a room name and set chatId, so the caller sees those changes
        /// afterwards.
        /// </summary>
        [XmlRoot("madrid_chat")]
        internal class ChatTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public int style;
            [Obfuscation]
            public int state;
            [Obfuscation]
            public string account_id;
            [Obfuscation]
            public byte[] properties;
            [Obfuscation]
            public string chat_identifier;
            [Obfuscation]
            public string service_name;
            [Obfuscation]
            public string guid;
            [Obfuscation]
            public string room_name;
            [Obfuscation]
            public string account_login;
            [Obfuscation]
            public byte[] participants;

            public ChatTable(SmsThread thread)
            {
                IOSThreadRecord record = thread.Record;
                this.ROWID = record.id;
                // state is set to 3 for every row built here, whatever the thread holds.
                this.state = 3;
                bool isMadrid = thread.IsMadrid;

                // On a device whose DeviceInfo reports no telephony capability, the thread is
                // marked Madrid both in the local flag and on the SmsThread itself, so later code
                // that checks thread.IsMadrid sees the change.
                var deviceInfo = thread.Owner.Device.DeviceInfo;
                if (!deviceInfo.TelephonyCapability)
                {
                    thread.IsMadrid = true;
                    isMadrid = true;
                }
                // Account fields flow both ways with the owner: an empty record value is filled
                // from the owner's shared value, and an empty shared value is seeded from the
                // record. For example, if the first thread carries login 'a' and the owner has
                // none, the owner keeps 'a' and every later thread without a login gets 'a'.
                // Madrid and SMS threads use separate shared fields (giMsg* and gSMS*), so
                // construction order decides which account wins.
                if (isMadrid)
                {
                    this.service_name = "Madrid";
                    if (string.IsNullOrEmpty(record.accountLogin))
                    {
                        record.accountLogin = thread.Owner.giMsgAccount_login;
                    }
                    this.account_login = record.accountLogin;
                    if (string.IsNullOrEmpty(thread.Owner.giMsgAccount_login) && !string.IsNullOrEmpty(account_login))
                    {
                        thread.Owner.giMsgAccount_login = account_login;
                    }
                    if (string.IsNullOrEmpty(record.accountId))
                    {
                        record.accountId = thread.Owner.giMsgAccount_id;
                    }
                    this.account_id = record.accountId;
                    if (string.IsNullOrEmpty(thread.Owner.giMsgAccount_id) && !string.IsNullOrEmpty(account_id))
                    {
                        thread.Owner.giMsgAccount_id = account_id;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(record.accountLogin))
                    {
                        record.accountLogin = thread.Owner.gSMSAccount_login;
                    }
                    this.account_login = record.accountLogin;
                    if (string.IsNullOrEmpty(thread.Owner.gSMSAccount_login) && !string.IsNullOrEmpty(account_login))
                    {
                        thread.Owner.gSMSAccount_login = account_login;
                    }
                    if (string.IsNullOrEmpty(record.accountId))
                    {
                        record.accountId = thread.Owner.gSMSAccount_id;
                    }
                    this.account_id = record.accountId;
                    if (string.IsNullOrEmpty(thread.Owner.gSMSAccount_id) && !string.IsNullOrEmpty(account_id))
                    {
                        thread.Owner.gSMSAccount_id = account_id;
                    }
                }
                // More than one number makes a group chat with style 43. It is keyed by its room
                // name, which is generated when missing, and both chat_identifier and room_name
                // take that name.
                if (record.numbers != null && record.numbers.Length > 1)
                {
                    this.style = 43;
                    if (string.IsNullOrEmpty(record.roomName))
                    {
                        // The generated name is 'chat' plus 17 characters. Eight random bytes,
                        // read as a UInt64, print with at least 17 digits and are cut to 21
                        // characters, so the value 42 gives 'chat00000000000000042' and a 20-digit
                        // value keeps only its first 17 digits. The Random is seeded from the hash
                        // of a new Guid.
                        byte[] bytes = new byte[8];
                        new Random(Guid.NewGuid().GetHashCode()).NextBytes(bytes);
                        record.roomName = string.Format("chat{0:d17}", BitConverter.ToUInt64(bytes, 0)).Substring(0, 21);
                    }
                    this.chat_identifier = record.roomName;
                    this.room_name = record.roomName;
                    // The group guid is the room name with a '+' prefix, upper-cased, so
                    // 'chat00000000000000042' becomes '+CHAT00000000000000042'.
                    this.guid = string.Format("+{0}", record.roomName).ToUpper();
                    // The thread time is stored as seconds since 1970 under the key that
                    // DBThreadRecord.Fill reads back when a chat's date is 0.
                    if (thread.Time != DateTime.MinValue)
                    {
                        NSDictionary d = new NSDictionary();
                        d.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                        this.properties = PListHelper.ToPlist(d);
                    }
                }
                else if (record.numbers != null && record.numbers.Length == 1)
                {
                    // A single number makes a one-to-one chat with style 45, keyed by the number
                    // itself. record.chatId is set to that key, and the guid is '-' plus the
                    // upper-cased number, so 'abc' gives '-ABC'.
                    this.style = 45;
                    string number = record.numbers[0];
                    this.chat_identifier = number;
                    record.chatId = this.chat_identifier;
                    this.guid = string.Format("-{0}", number.ToUpper());
                    // The properties dictionary holds a nested dictionary under
                    // CKChatPreviousAccountsDictionaryKey that maps service_name to account_id,
                    // plus the placeholder time when the thread has one.
                    NSDictionary m = new NSDictionary();
                    NSDictionary d = new NSDictionary();
                    m.Add("CKChatPreviousAccountsDictionaryKey", d);
                    if (thread.Time != DateTime.MinValue)
                    {
                        m.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                    }
                    d.Add(service_name, account_id);
                    this.properties = PListHelper.ToPlist(m);
                }
                else if (thread.Time != DateTime.MinValue)
                {
                    // With no numbers at all, the properties hold only the placeholder time, and
                    // only when the thread has a time.
                    NSDictionary d = new NSDictionary();
                    d.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                    this.properties = PListHelper.ToPlist(d);
                }
                // participants is written whenever numbers is not null, including an empty array.
                // It is a plist array of the numbers in order, which DBThreadRecord.Fill parses
                // back for chats that have a room name.
                if (record.numbers != null)
                {
                    NSArray a = new NSArray();
                    a.AddRange(record.numbers);
                    this.participants = PListHelper.ToPlist(a);
                }
            }
        }
        /// <summary>
        /// Row image of a msg_group entry for an SMS thread. type is 1 when there is more than one
        /// number and 0 otherwise, and hash summarises the numbers.
        /// </summary>
        [XmlRoot("msg_group")]
        internal class GroupTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public int type;
            [Obfuscation]
            public int newest_message;
            [Obfuscation]
            public int unread_count;
            [Obfuscation]
            public int hash;
            public GroupTable(SmsThread thread)
            {
                IOSThreadRecord record = thread.Record;
                this.ROWID = record.id;
                this.type = 0;
                if (record.numbers != null && record.numbers.Length > 1)
                {
                    this.type = 1;
                }
                // newest_message takes the Id of the last element of thread.Items, so this relies
                // on Items ending with the newest message. With no items it stays 0.
                if (thread.Items.Count > 0)
                {
                    this.newest_message = thread.Items[thread.Items.Count - 1].Id;
                }
                this.unread_count = record.unreadcount;
                this.hash = CalcNumbersHash(record.numbers);
            }
            /// <summary>
            /// Joins the last four characters of each number, or the whole number when it has four
            /// or fewer, in list order, then hashes the UTF-8 bytes. For example, ['12345678',
            /// '123'] gives '5678123'. Null or empty input returns 0 without hashing. Lists whose
            /// numbers share the same tails in the same order give the same hash.
            /// </summary>
            private int CalcNumbersHash(string[] phonenums)
            {
                if (phonenums != null && 0 < phonenums.Length)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (string s in phonenums)
                    {
                        if (s.Length > 4)
                        {
                            builder.Append(s.Substring(s.Length - 4));
                        }
                        else
                        {
                            builder.Append(s);
                        }
                    }
                    return this.CalcHash(Encoding.UTF8.GetBytes(builder.ToString()));
                }
                return 0;
            }
            /// <summary>
            /// Applies xor-then-multiply over each byte, starting from -2128831035 (the 32-bit
            /// FNV-1a offset basis 2166136261 read as a signed int) and multiplying by the FNV
            /// prime 0x01000193. The running value is a long, but the low 32 bits of a product
            /// depend only on the low 32 bits of its factors, so the final int cast gives the
            /// 32-bit FNV-1a value. Null or empty input returns 0.
            /// </summary>
            private int CalcHash(byte[] bt)
            {
                if (bt != null && 0 < bt.Length)
                {
                    long hash = -2128831035L;
                    int index = 0;
                    while (index < bt.Length)
                    {
                        hash = 0x1000193L * (hash ^ bt[index]);
                        index++;
                    }
                    return (int)hash;
                }
                return 0;
            }
        }
        /// <summary>
        /// Row image of a madrid_attachment entry built from an Attachment and its
        /// IOSAttachmentRecord. transfer_state is set to 5 and message_id to -1 for every row built
        /// here.
        /// </summary>
        [XmlRoot("madrid_attachment")]
        internal class AttachmentTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string attachment_guid;
            [Obfuscation]
            public long created_date;
            [Obfuscation]
            public long start_date;
            [Obfuscation]
            public string filename;
            [Obfuscation]
            public string uti_type;
            [Obfuscation]
            public string mime_type;
            [Obfuscation]
            public int transfer_state;
            [Obfuscation]
            public bool is_incoming;
            [Obfuscation]
            public int message_id;

            public AttachmentTable(Attachment attach)
            {
                IOSAttachmentRecord record = attach.Record;
                this.ROWID = record.id;
                this.attachment_guid = record.guid;
                // Both dates are seconds since 2001, truncated to whole seconds by the long cast.
                this.created_date = (long)DateTimeUtils.ToEpoch2001(record.createTime);
                this.start_date = (long)DateTimeUtils.ToEpoch2001(record.modifiedTime);
                this.filename = record.path;
                // uti_type comes from the MIME type when one is set, otherwise from the file
                // extension. It stays null when neither is present, while mime_type is copied as
                // is.
                if (!string.IsNullOrEmpty(record.mimeType))
                {
                    this.uti_type = MimeTypes.UTIByMimeType(record.mimeType);
                }
                else if (!string.IsNullOrEmpty(record.extension))
                {
                    this.uti_type = MimeTypes.UTIByExtension(record.extension);
                }
                this.mime_type = record.mimeType;
                this.transfer_state = 5;
                // is_incoming is true only when the owning message's send state is Received.
                this.is_incoming = (attach.SmsItem.SendState == SmsSendState.Received);
                this.message_id = -1;
            }
        }
        /// <summary>
        /// Row image of a msg_pieces entry, one part of an MMS message. SMSMMSAttachmentQuerySql
        /// reads these rows back by message_id.
        /// </summary>
        [XmlRoot("msg_pieces")]
        internal class MsgPiecesTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public int message_id;
            [Obfuscation]
            public byte[] data;
            [Obfuscation]
            public int part_id;
            [Obfuscation]
            public int preview_part;
            [Obfuscation]
            public string content_type;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int version;
            [Obfuscation]
            public int flags;
            [Obfuscation]
            public string content_id;
            [Obfuscation]
            public string content_loc;
            [Obfuscation]
            public byte[] headers;
            
            /// <summary>
            /// Builds a part from another part. message_id and part_id are copied, preview_part
            /// also takes the source part_id, content_type is empty and version is 1; ROWID, data
            /// and the remaining fields keep their defaults.
            /// </summary>
            public MsgPiecesTable(MsgPiecesTable piece)
            {
                this.message_id = piece.message_id;
                this.part_id = piece.part_id;
                this.preview_part = piece.part_id;
                this.content_type = string.Empty;
                this.version = 1;
            }

            /// <summary>
            /// Builds a part from an attachment. part_id is the attachment's index and content_id
            /// is that index plus one as text, so index 0 gives part_id 0 and content_id '1'. A
            /// negative index leaves part_id 0 and content_id null, and the MMS query skips rows
            /// whose content_id is null.
            /// </summary>
            public MsgPiecesTable(Attachment attach)
            {
                IOSAttachmentRecord record = attach.Record;
                this.ROWID = record.id;
                this.message_id = attach.SmsItem.Id;
                this.content_loc = record.fileName;
                this.content_type = attach.MimeType;
                int index = attach.Index;
                if (index >= 0)
                {
                    this.part_id = index;
                    this.content_id = (index+1).ToString();
                }
                // A part with no MIME type, or with text media, gets flags 4 and carries its text
                // as UTF-8 bytes in data. Other parts keep flags 0 and no data here.
                if (string.IsNullOrEmpty(attach.MimeType) || attach.MediaType == MediaType.Text)
                {
                    this.flags = 4;
                    if (!string.IsNullOrEmpty(record.text))
                    {
                        this.data = Encoding.UTF8.GetBytes(record.text);
                    }
                }

                this.version = 1;
                this.preview_part = -1;
            }
        }
        /// <summary>
        /// Row image of a group_member entry that links one address to a msg_group. The SMS threads
        /// query joins these rows with group_concat to form the ';'-joined number list.
        /// </summary>
        [XmlRoot("group_member")]
        internal class GroupMemberTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public int group_id;
            [Obfuscation]
            public string address;
            [Obfuscation]
            public string country;
        }
        /// <summary>
        /// Row image of a message entry built from an SmsItem. One table holds both kinds: the
        /// constructor fills the madrid_* columns for iMessage items and the plain SMS columns
        /// otherwise. Like ChatTable, it writes back into the item and its record, so SmsType,
        /// guid, readTime and deliveredTime can change.
        /// </summary>
        [XmlRoot("madrid_chat")]
        internal class MessageTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string address;
            [Obfuscation]
            public long date;
            [Obfuscation]
            public string text;
            [Obfuscation]
            public int flags;
            [Obfuscation]
            public int replace;
            [Obfuscation]
            public string svc_center;
            [Obfuscation]
            public int group_id;
            [Obfuscation]
            public int association_id;
            [Obfuscation]
            public int height;
            [Obfuscation]
            public int UIFlags;
            [Obfuscation]
            public int version;
            [Obfuscation]
            public string subject;
            [Obfuscation]
            public string country;
            [Obfuscation]
            public byte[] headers;
            [Obfuscation]
            public byte[] recipients;
            [Obfuscation]
            public bool read;
            [Obfuscation]
            public byte[] madrid_attributedBody;
            [Obfuscation]
            public string madrid_handle;
            [Obfuscation]
            public int madrid_version;
            [Obfuscation]
            public string madrid_guid;
            [Obfuscation]
            public int madrid_type;
            [Obfuscation]
            public string madrid_roomname;
            [Obfuscation]
            public string madrid_service;
            [Obfuscation]
            public string madrid_account;
            [Obfuscation]
            public string madrid_account_guid;
            [Obfuscation]
            public int madrid_flags;
            [Obfuscation]
            public byte[] madrid_attachmentInfo;
            [Obfuscation]
            public string madrid_url;
			[Obfuscation]
			public int madrid_error;
			[Obfuscation]
            public bool is_madrid;
			[Obfuscation]
            public long madrid_date_read;
			[Obfuscation]
            public long madrid_date_delivered;

            public MessageTable(SmsItem item)
            {
                IOSSmsRecord record = item.Record;
                this.ROWID = record.id;
                this.text = record.text;
                this.subject = record.subject;
                this.read = record.read;
                this.madrid_attributedBody = record.attributedBody;
                // A device without telephony has every message stored as iMessage, which matches
                // ChatTable forcing its threads to Madrid.
                var deviceInfo = item.Thread.Owner.Device.DeviceInfo;
                if (!deviceInfo.TelephonyCapability)
                {
                    item.SmsType = SmsType.iMessage;
                }
                if (item.SmsType == SmsType.iMessage)
                {
                    // A missing guid is generated as an upper-case Guid and stored back in the
                    // record, so later uses of that record carry the same guid.
                    if (string.IsNullOrEmpty(record.guid))
                    {
                        record.guid = Guid.NewGuid().ToString().ToUpper();
                    }
                    this.madrid_guid = record.guid;
                    // The account fields start empty on a new instance, so they take the owner's
                    // shared iMessage id and login. When those are empty too, the login falls back
                    // to 'Madrid' and the account guid to a new upper-case Guid.
                    if (string.IsNullOrEmpty(this.madrid_account_guid))
                    {
                        this.madrid_account_guid = item.Thread.Owner.giMsgAccount_id;
                    }
                    if (string.IsNullOrEmpty(this.madrid_account))
                    {
                        this.madrid_account = item.Thread.Owner.giMsgAccount_login;
                    }
                    if (string.IsNullOrEmpty(this.madrid_account))
                    {
                        this.madrid_account = "Madrid";
                    }
                    if (string.IsNullOrEmpty(this.madrid_account_guid))
                    {
                        this.madrid_account_guid = Guid.NewGuid().ToString().ToUpper();
                    }
                    this.madrid_service = "Madrid";
                    this.is_madrid = item.SmsType == SmsType.iMessage;
                    // For a received message an empty read time defaults to the message time, and
                    // for any other state an empty delivered time does; both are written back into
                    // the record. All three times are then stored as seconds since 2001, the epoch
                    // DBSmsRecord.Fill uses for Madrid rows.
                    if (record.sendstate == SmsSendState.Received)
                    {
                        if (record.readTime == DateTime.MinValue)
                        {
                            record.readTime = record.time;
                        }
                    }
                    else
                    {
                        if (record.deliveredTime == DateTime.MinValue)
                        {
                            record.deliveredTime = record.time;
                        }
                    }
                    this.date = (long)DateTimeUtils.ToEpoch2001(item.Time);
                    this.madrid_date_read = (long)DateTimeUtils.ToEpoch2001(record.readTime);
                    this.madrid_date_delivered = (long)DateTimeUtils.ToEpoch2001(record.deliveredTime);
                    this.madrid_error = record.error;
                    // When the thread has several numbers, the row is a group message (madrid_type
                    // 1) stored under the room name, with the sender number as handle. Otherwise
                    // madrid_type is 0 and the handle is the chat identifier. The Madrid queries
                    // match messages by ifnull(madrid_roomname, madrid_handle), so these values
                    // must equal what the chat holds in room_name or chat_identifier.
                    if (item.Thread.Numbers != null && item.Thread.Numbers.Length > 1)
                    {
                        this.madrid_type = 1;
                        this.madrid_roomname = item.Thread.RoomName;
                        this.madrid_handle = record.number;
                    }
                    else
                    {
                        this.madrid_type = 0;
                        this.madrid_handle = item.Thread.ChatIdentifier;
                    }

                    // Send state becomes a flag that DBSmsRecord.Fill maps back to the same state:
                    // received and read gives 12289, received and unread gives 4097, sent gives
                    // 36869, and any other state, such as Failed, gives 5.
                    MadridFlags f = MadridFlags.None;
                    switch (record.sendstate)
                    {
                        case SmsSendState.Received:
                            if (record.read)
                            {
                                f = MadridFlags.Read;
                            }
                            else
                            {
                                f = MadridFlags.Unread;
                            }
                            break;
                        case SmsSendState.Send:
                            {
                                f = MadridFlags.Sent;
                            }
                            break;
                        default:
                            f = MadridFlags.SentError;
                            break;
                    }
                    this.madrid_flags = (int)f;
                    bool hasAttachment = item.Attachments.Count > 0;
                    if (hasAttachment)
                    {
                        if (this.text == null || this.text.IndexOf('\uFFFC') < 0)
                        {
                            StringBuilder builder = new StringBuilder();
                            foreach (Attachment attach in item.Attachments)
                            {
                                if (attach.IsFile)
                                {
                                    builder.Append('\uFFFC');
                                }
                                else
                                {
                                    builder.Append(attach.Title);
                                }
                            }
                            this.text = builder.ToString();
                        }
                    }
					// An existing attributed body is kept; otherwise one is generated from the
					// attachments. Attachment info is regenerated whenever attachments exist, and
					// GetAttachments later reads its archived strings as attachment guids.
					if (hasAttachment)
                    {
                        if (this.madrid_attributedBody == null)
                        {
                            this.madrid_attributedBody = SMSUtils.GenerateAttachmentAttributedBody(item.Attachments);
                        }
                        this.madrid_attachmentInfo = SMSUtils.GenerateAttachmentInfo(item.Attachments);
                    }
					// If there is still no attributed body, a non-empty record text is archived
					// with NSArchiver to form one.
					if (this.madrid_attributedBody == null && !string.IsNullOrEmpty(record.text))
                    {
                        NSArchiver archiver = new NSArchiver();
                        archiver.Add(record.text);
                        this.madrid_attributedBody = archiver.GetAttributeBody;
                    }
                }
                else
                {
                    // SMS items borrow the owner's SMS account id and login but, unlike ChatTable,
                    // never seed them. is_madrid stays false and madrid_service stays empty for
                    // these rows.
                    if (string.IsNullOrEmpty(this.madrid_account_guid))
                    {
                        this.madrid_account_guid = item.Thread.Owner.gSMSAccount_id;
                    }
                    if (string.IsNullOrEmpty(this.madrid_account))
                    {
                        this.madrid_account = item.Thread.Owner.gSMSAccount_login;
                    }
                    // country, group_id and address tie the row to its msg_group. recipients is a
                    // one-element plist array holding the address, and date is seconds since 1970,
                    // the epoch DBSmsRecord.Fill uses for SMS rows.
                    this.country = deviceInfo.TwoLetterRegionName;
                    this.group_id = item.Thread.Id;
                    this.address = record.number;
                    NSArray array = new NSArray();
                    array.Add(address);
                    this.recipients = PListHelper.ToPlist(array);
                    this.date = (long)DateTimeUtils.ToEpoch1970(item.Time);
                    // Received and read gives 2, received and unread gives 0, sent gives 3, and
                    // any other state gives 0x21 (33). DBSmsRecord.Fill maps each of these back to
                    // the same state.
                    SMSFlags flags = SMSFlags.None;
                    switch (record.sendstate)
                    {
                        case SmsSendState.Received:
                            if (record.read)
                            {
                                flags = SMSFlags.Read;
                            }
                            else
                            {
                                flags = SMSFlags.None;
                            }
                            break;
                        case SmsSendState.Send:
                            {
                                flags = SMSFlags.Sent;
                            }
                            break;
                        default:
                            flags = SMSFlags.SentError;
                            break;
                    }
                    this.flags = (int)flags;
                }
                // version and UIFlags end up 0 for both kinds of row.
                this.version = 0;
                this.UIFlags = 0;
            }
        }
        #endregion

        #region Field
        private Version iOSVersion;
        string dbPath;
        /// <summary>
        /// helper carries every query this instance runs; it is created in the constructor and
        /// released by Dispose(true).
        /// </summary>
        SqliteHelper helper;
        private static readonly string[] DeleteMadridThreadSqls = new string[]{
            "delete from madrid_chat where ROWID=@id"
        };
        private static readonly string[] DeleteSMSThreadSqls = new string[]{
            "delete from msg_group where ROWID=@id",
            "delete from group_member where group_id=@id"
        };
        private static readonly string[] DeleteSMSSqls = new string[]{
            "delete from message where ROWID=@id",
        };
        private static readonly string[] DeleteMadridAttachmentSql = new string[]{
            "delete from madrid_attachment where ROWID=@id"
        };
        private static readonly string[] DeleteSMSAttachmentSql = new string[]{
            "delete from msg_pieces where ROWID=@id"
        };
        /// <summary>
        /// Empties every table this class reads, both SMS and Madrid.
        /// </summary>
        private static readonly string[] ClearAllSqls = new string[]{
            "delete from madrid_chat",
            "delete from msg_group",
            "delete from group_member",
            "delete from message",
            "delete from madrid_attachment",
            "delete from msg_pieces"
        };
        const string SmsCountQuerySql = "select count(*) from message";
        /// <summary>
        /// A union of two selects with identical columns, ordered newest first by date, then id.
        /// The first gives one row per msg_group with is_madrid 0, its addresses ';'-joined as both
        /// room_name and number, and statistics over its non-Madrid messages. The second gives one
        /// row per madrid_chat keyed by ifnull(room_name, chat_identifier), with statistics over
        /// Madrid messages grouped by the same key. SQLite takes the bare text, subject and date
        /// from the row holding max(ROWID). Unread counts madrid_flags 4097, MadridFlags.Unread.
        /// </summary>
        const string SMSThreadsQuerySql = "select chat.ROWID as id, handle.address as room_name,null as properties,null as participants" +
            ",null as service_name,null as account_id,null as account_login" +
            ",chat_msg_stat.msgcount as msgcount,chat_msg_stat.unread_count as unread_count" +
            ",chat_msg_stat.lastmsgid as lastmsgid,chat_msg_stat.text as text,chat_msg_stat.subject as subject,chat_msg_stat.date as date,handle.address as number,0 as is_madrid " +
            " from msg_group as chat" +
            " left outer join (select group_id,group_concat(address,';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id" +
            " left outer join (select msg.group_id as chat_id,count(msg.ROWID) as msgcount,count(case when msg.read == 0 then 1 else NULL end) as unread_count" +
            ",max(msg.ROWID) as lastmsgid,msg.text as text,msg.subject as subject,msg.date as date from message as msg where msg.is_madrid=0 group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id " +
            "union " +
            "select chat.ROWID as id,ifnull(chat.room_name,chat.chat_identifier) as room_name" +
            ",chat.properties as properties,chat.participants as participants" +
            ",chat.service_name as service_name,chat.account_id as account_id,chat.account_login as account_login" +
            ",chat_msg_stat.msgcount as msgcount,chat_msg_stat.unread_count as unread_count" +
            ",chat_msg_stat.lastmsgid as lastmsgid,chat_msg_stat.text as text,chat_msg_stat.subject as subject,chat_msg_stat.date as date,null as number,1 is_madrid" +
            " from madrid_chat as chat left" +
            " outer join (select ifnull(msg.madrid_roomname,msg.madrid_handle) as chat_id,count(msg.ROWID) as msgcount,count(case when (msg.is_madrid != 0 and msg.madrid_flags = 4097) or (msg.is_madrid == 0 and msg.flags = 0) then 1 else NULL end) as unread_count" +
            ",max(msg.ROWID) as lastmsgid,msg.text as text,msg.subject as subject,msg.date as date from message as msg where msg.is_madrid=1 group by ifnull(msg.madrid_roomname, msg.madrid_handle)) as chat_msg_stat on ifnull(chat.room_name,chat.chat_identifier)=chat_msg_stat.chat_id order by date desc,id desc";
        /// <summary>
        /// Every message row of both kinds, with flags taken from message.flags and no read or
        /// delivered dates.
        /// </summary>
        const string SMSItemsQuerySql = "select message.ROWID as id,message.subject,message.text,message.date,message.madrid_attributedBody as attributedBody" +
            ",message.madrid_attachmentInfo as attachmentInfo,message.madrid_account as account" +
            ",message.madrid_service as service,message.madrid_error as error" +
            ",message.address as number,message.read as is_read,message.flags,message.is_madrid" +
            " from message left outer join (select group_id,group_concat(address,';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";
        const string SMSThreadItemsQuerySql = "select message.ROWID as id,message.subject,message.text,message.date,message.madrid_attributedBody as attributedBody" +
            ",message.madrid_attachmentInfo as attachmentInfo,message.madrid_account as account" +
            ",message.madrid_service as service,message.madrid_error as error" +
            ",message.address as number,message.read as is_read,message.flags,message.is_madrid" +
            " from message left outer join (select group_id,group_concat(address,';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id " +
            " where message.is_madrid=0 and message.group_id=@chat_id";
        /// <summary>
        /// Madrid messages, with flags read from madrid_flags. number falls back to madrid_account
        /// when madrid_handle is null, and is_from_me is 1 exactly when madrid_handle is null.
        /// </summary>
        const string SMSMadridItemsQuerySql = "select message.ROWID as id,message.subject,message.text,message.date,message.madrid_date_read as date_read,message.madrid_date_delivered as date_delivered,message.madrid_attributedBody as attributedBody" +
            ",message.madrid_attachmentInfo as attachmentInfo,message.madrid_account as account" +
            ",message.madrid_service as service,message.madrid_error as error" +
            ",ifnull(message.madrid_handle,message.madrid_account) as number,message.read as is_read,message.madrid_flags as flags,message.is_madrid,case when madrid_handle is null then 1 else 0 end as is_from_me" +
            " from message ";
        /// <summary>
        /// Same columns for one Madrid chat, matched on the ifnull(madrid_roomname, madrid_handle)
        /// key that the threads query groups by.
        /// </summary>
        const string SMSMadridThreadItemsQuerySql = "select message.ROWID as id,message.subject,message.text,message.date,message.madrid_date_read as date_read,message.madrid_date_delivered as date_delivered,message.madrid_attributedBody as attributedBody" +
            ",message.madrid_attachmentInfo as attachmentInfo,message.madrid_account as account" +
            ",message.madrid_service as service,message.madrid_error as error" +
            ",ifnull(message.madrid_handle,message.madrid_account) as number,message.read as is_read,message.madrid_flags as flags,message.is_madrid,case when madrid_handle is null then 1 else 0 end as is_from_me" +
            " from message "+
            " where message.is_madrid=1 and ifnull(message.madrid_roomname,message.madrid_handle)=@chat_id";
        const string SMSAttachmentQuerySql = "select attachment.ROWID as id,attachment.attachment_guid as guid,attachment.filename,attachment.mime_type,attachment.created_date,attachment.start_date,attachment.transfer_state" +
            " from madrid_attachment as attachment";

        const string SMSMessageAttachmentQuerySql = "select attachment.ROWID as id,attachment.attachment_guid as guid,attachment.filename,attachment.mime_type,attachment.created_date,attachment.start_date,attachment.transfer_state" +
            " from madrid_attachment as attachment where attachment.attachment_guid=@msg_id";

        /// <summary>
        /// MMS parts of one message. Rows with a null content_id are left out, and the rest come in
        /// content_id order, which MsgPiecesTable sets to index plus one.
        /// </summary>
        const string SMSMMSAttachmentQuerySql = "select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";
        /// <summary>
        /// Matches one address within one group, which tells whether that address is already a
        /// member.
        /// </summary>
        const string SMSGroupMemberQuerySql = "select * from group_member where group_id=@group_id and address=@address";
        
        #endregion

        #region Constructor
        /// <summary>
        /// Registers the read and delete_attachment_path functions once per application domain, the
        /// first time the type is used. Registration happens under SqliteHelper.SyncRoot, so it
        /// cannot overlap other code holding that lock.
        /// </summary>
        static SMSDB5()
        {
            lock (SqliteHelper.SyncRoot)
            {
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(read));
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(delete_attachment_path));
            }
        }
        /// <summary>
        /// Stores the version and path and creates the SqliteHelper at once. LogCallbackException
        /// asks System.Data.SQLite to log exceptions thrown from managed callbacks such as the
        /// custom functions.
        /// </summary>
        public SMSDB5(Version iOSVersion, string dbPath)
        {
            this.iOSVersion = iOSVersion;
            this.dbPath = dbPath;
            helper = new SqliteHelper(this.dbPath, SQLiteConnectionFlags.LogCallbackException);
        }
        /// <summary>
        /// The finalizer passes false, and Dispose(false) releases nothing, so the helper is
        /// released only by an explicit Dispose.
        /// </summary>
        ~SMSDB5()
        {
            Dispose(false);
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the helper is released, and only when called with true.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing && helper != null) helper.Dispose();
        }
        #endregion

        #region Property
        /// <summary>
        /// True when the database file exists at dbPath. The helper is created in the constructor
        /// either way.
        /// </summary>
        public bool Exists { get { return File.Exists(dbPath); } }
        #endregion

        #region Threads

        /// <summary>
        /// Builds the thread list from SMSThreadsQuerySql and merges rows that share a key. The key
        /// is room_name: the ';'-joined addresses for an SMS group, or the room name or chat
        /// identifier for a Madrid chat. Only threads with exactly one number enter the dictionary,
        /// so group threads are never merged into. A thread whose time is DateTime.MinValue is
        /// dropped, and the result is re-sorted with CompareThread.
        /// </summary>
        public IList<IOSThreadRecord> GetThreads()
        {
            List<IOSThreadRecord> list = new List<IOSThreadRecord>();
            IList<DBThreadRecord> recordList = QueryThreads();
            Dictionary<string, IOSThreadRecord> dic = new Dictionary<string, IOSThreadRecord>();
            foreach (DBThreadRecord record in recordList)
            {
                string numsKey = record.room_name == null ? string.Empty : record.room_name;
                IOSThreadRecord exist;
                // A later row with the same key folds into the first thread. An SMS row's ROWID
                // replaces the thread id and joins Ids, so GetItems(thread) reads every merged
                // group, and ismadrid becomes true if any merged row is Madrid. For example, a
                // one-participant Madrid chat 'X' followed by an SMS group with the single address
                // 'X' gives one Madrid thread whose id and Ids hold the SMS group ROWID.
                if (dic.TryGetValue(numsKey, out exist))
                {
                    if (!record.is_madrid)
                    {
                        exist.id = record.id;
                        exist.Ids.Add(record.id);
                    }
                    exist.ismadrid |= record.is_madrid;
                    continue;
                }
                IOSThreadRecord thread = new IOSThreadRecord();
                record.Fill(thread);
                if (thread.time != DateTime.MinValue)
                {
                    list.Add(thread);
                    if (!record.is_madrid)
                    {
                        thread.Ids.Add(record.id);
                    }
                    if (thread.numbers.Length == 1)
                    {
                        dic.Add(numsKey, thread);
                    }
                }
            }
            list.Sort(new Comparison<IOSThreadRecord>(CompareThread));
            return list;
        }

        /// <summary>
        /// Converts every message of both kinds one to one, in query order, with chat_id left
        /// unset.
        /// </summary>
        public IList<IOSSmsRecord> GetItems()
        {
            IList<IOSSmsRecord> list = new List<IOSSmsRecord>();
            IList<DBSmsRecord> recordList = QueryItems();
            foreach (DBSmsRecord record in recordList)
            {
                IOSSmsRecord message = new IOSSmsRecord();
                record.Fill(message);
                list.Add(message);
            }
            return list;
        }

        /// <summary>
        /// Reads one thread's messages. It takes Madrid messages by room name when the thread is
        /// Madrid, then SMS messages of every group id in Record.Ids, and sets each message's
        /// chat_id to the thread id.
        /// </summary>
        public IList<IOSSmsRecord> GetItems(SmsThread thread)
        {
            // An SMS thread whose Ids list is empty gets its own id added, so its own group is
            // still queried.
            if (!thread.IsMadrid && thread.Record.Ids != null && thread.Record.Ids.Count == 0)
            {
                thread.Record.Ids.Add(thread.Id);
            }
            List<IOSSmsRecord> list = new List<IOSSmsRecord>();
            if (thread.IsMadrid)
            {
                IList<DBSmsRecord> recordList = QueryMadridItems(thread.RoomName);
                foreach (DBSmsRecord record in recordList)
                {
                    IOSSmsRecord message = new IOSSmsRecord();
                    record.Fill(message);
                    message.chat_id = thread.Id;
                    list.Add(message);
                }
            }
            foreach (var chatId in thread.Record.Ids)
            {
                IList<DBSmsRecord> recordList = QueryItems(chatId);
                foreach (DBSmsRecord record in recordList)
                {
                    IOSSmsRecord message = new IOSSmsRecord();
                    record.Fill(message);
                    message.chat_id = thread.Id;
                    list.Add(message);
                }
            }
            // Only a thread merged from more than one group is re-sorted with CompareSmsItem.
            // Otherwise the list stays in query order, with Madrid messages first.
            if (thread.Record.Ids.Count > 1)
            {
                list.Sort(new Comparison<IOSSmsRecord>(CompareSmsItem));
            }
            return list;
        }

        /// <summary>
        /// Collects a message's attachments in three steps. The strings archived in AttachmentInfo
        /// are looked up as madrid_attachment guids. ConvertAttachments then pairs those records
        /// with the body's placeholders and splits out text runs. Finally, any msg_pieces rows for
        /// the message id are appended, which also switches the item's SmsType to mms.
        /// </summary>
        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath)
        {
            byte[] archived = smsItem.AttachmentInfo;
            NSUnarchiver unarchiver = new NSUnarchiver(archived);
            var attachmentRecords = new List<DBAttachmentRecord>();
            foreach (var guid in unarchiver.Strings)
            {
                IList<DBAttachmentRecord> records = QueryAttachments(guid);
                if (records != null)
                {
                    attachmentRecords.AddRange(records);
                }
            }
            {
                IList<IOSAttachmentRecord> list = ConvertAttachments(smsItem, smsRootPath, attachmentRecords);
                {
                    IList<DBSmsPiecesRecord> pieceRecords = QueryMMSAttachments(smsItem.Id);
                    if (pieceRecords != null && pieceRecords.Count > 0)
                    {
                        smsItem.SmsType = SmsType.mms;
                        foreach (var record in pieceRecords)
                        {
                            var attach = new IOSAttachmentRecord();
                            record.Fill(smsItem,attach,smsRootPath);
                            list.Add(attach);
                        }
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Lists every non-empty filename in madrid_attachment. Any exception, such as a missing
        /// table, returns null instead of a list, so callers must handle null.
        /// </summary>
        public IList<string> GetAllAttachmentFileFullNameList()
        {
            try
            {
                string sql = "select filename from madrid_attachment";
                List<string> list = new List<string>();

                using (var datareader = helper.ExecuteReader(sql))
                {
                    while (datareader.Read())
                    {
                        string fullName = datareader.IsDBNull(0) ? null : datareader.GetString(0);
                        if (string.IsNullOrEmpty(fullName))
                        {
                            continue;
                        }
                        list.Add(fullName);
                    }
                }
                return list;
            }
            catch
            {
                return null;
            }
        }

        private IList<IOSAttachmentRecord> ConvertAttachments(SmsItem smsItem, string smsRootPath, IList<DBAttachmentRecord> attachmentRecords)
        {
            var list = new List<IOSAttachmentRecord>();
            if (smsItem.Body != null && attachmentRecords != null && attachmentRecords.Count > 0)
            {
                int attachIndex = 0;
                StringBuilder remainText = new StringBuilder();
                foreach (char c in smsItem.Body)
                {
                    if (c == '\uFFFC')
                    {
                        if (remainText.Length > 0)
                        {
                            string txt = remainText.ToString();
                            var attachment = new IOSAttachmentRecord();
                            var record = new DBAttachmentRecord(txt);
                            record.Fill(smsItem, attachment, smsRootPath);
                            list.Add(attachment);
                            remainText.Remove(0, remainText.Length);
                        }
                        if (attachmentRecords != null && attachmentRecords.Count - 1 >= attachIndex)
                        {
                            var record = attachmentRecords[attachIndex];
                            var attachment = new IOSAttachmentRecord();
                            record.Fill(smsItem, attachment, smsRootPath);
                            list.Add(attachment);
                        }
                        attachIndex++;
                    }
                    else
                    {
                        remainText.Append(c);
                    }
                    // Body is rewritten with the pending text after every character. The loop
                    // keeps walking the string it read from Body at the start, and after the loop
                    // Body holds only the text after the last placeholder, 'there' in the example
                    // above.
                    smsItem.Body = remainText.ToString();
                }
                // Text after the last placeholder, or the whole text when there is no placeholder,
                // becomes a final text attachment.
                if (attachmentRecords != null && remainText.Length > 0)
                {
                    string txt = remainText.ToString();
                    var attachment = new IOSAttachmentRecord();
                    var record = new DBAttachmentRecord(txt);
                    record.Fill(smsItem, attachment, smsRootPath);
                    list.Add(attachment);
                }
            }
            else if(smsItem.Body != null)
            {
                var builder = new StringBuilder();
                foreach (char c in smsItem.Body)
                {
                    if (c != '\uFFFC')
                    {
                        builder.Append(c);
                    }
                }
                smsItem.Body = builder.ToString();
            }
            return list;
        }

        #endregion

        #region DB
        
        /// <summary>
        /// Counts all message rows, SMS and Madrid alike.
        /// </summary>
        public int GetMsgCount()
        {
            return helper.ExecuteIntScalar(SmsCountQuerySql);
        }

        /// <summary>
        /// Returns the group_member rows matching one group and address; no rows means the address
        /// is not yet a member.
        /// </summary>
        private IList<GroupMemberTable> QueryGroupMembers(int chatId, string address)
        {
            return helper.ExecuteDataList<GroupMemberTable>(
                SMSGroupMemberQuerySql,
                new SQLiteParameter("@group_id", chatId),
                new SQLiteParameter("@address", address)
                );
        }

        private IList<DBThreadRecord> QueryThreads()
        {
            return helper.ExecuteDataList<DBThreadRecord>(
                SMSThreadsQuerySql);
        }

        /// <summary>
        /// roomName must be the chat key, its room name or chat identifier, as produced by the
        /// Madrid part of the threads query.
        /// </summary>
        private IList<DBSmsRecord> QueryMadridItems(string roomName)
        {
            return helper.ExecuteDataList<DBSmsRecord>(
                SMSMadridThreadItemsQuerySql,
                new SQLiteParameter("@chat_id", roomName)
                );
        }

        private IList<DBSmsRecord> QueryItems()
        {
            return helper.ExecuteDataList<DBSmsRecord>(
                SMSItemsQuerySql);
        }
        
        /// <summary>
        /// threadId is a msg_group ROWID, one entry of a thread's Ids.
        /// </summary>
        private IList<DBSmsRecord> QueryItems(int threadId)
        {
            return helper.ExecuteDataList<DBSmsRecord>(
                SMSThreadItemsQuerySql,
                new SQLiteParameter("@chat_id", threadId)
                );
        }
        /// <summary>
        /// GetAttachments calls this once per archived guid and skips a null result.
        /// </summary>
        private IList<DBAttachmentRecord> QueryAttachments(string attachmentGuid)
        {
            return helper.ExecuteDataList<DBAttachmentRecord>(
                SMSMessageAttachmentQuerySql,
                new SQLiteParameter("@msg_id", attachmentGuid)
                );
        }

        /// <summary>
        /// Finds the MMS parts of one message ROWID. A non-empty result makes GetAttachments mark
        /// the message as mms.
        /// </summary>
        private IList<DBSmsPiecesRecord> QueryMMSAttachments(int messageId)
        {
            return helper.ExecuteDataList<DBSmsPiecesRecord>(
                SMSMMSAttachmentQuerySql,
                new SQLiteParameter("@msg_id", messageId));
        }
        #endregion
    }
}
