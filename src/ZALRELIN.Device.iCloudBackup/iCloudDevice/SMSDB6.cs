/*
 * Reads an iOS Messages SQLite database into IOS thread, message and attachment records, and
 * builds the row objects for writing them back. An instance wraps one database file through
 * SqliteHelper. Its version number picks query variants: iOS 8 and later count and list only
 * messages with item_type 0, and iOS 7 and later read extra attachment columns. Queries fill the
 * DB*Record classes, whose Fill methods convert SQLite epoch values and flags into IOS records.
 * The *Table classes do the reverse and share account ids and logins through fields on
 * thread.Owner, so building a chat row before its messages lets the messages pick up the account.
 * The static constructor registers three scalar SQL functions before any instance opens the
 * database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Serialization;

using System.Data.SQLite;

namespace ZALRELIN.Device.iCloudBackup
{
    sealed internal partial class SMSDB6 : ISMSDB, IDisposable
    {
        #region other class define
        /// <summary>
        /// One row of SMSThreadsQuerySql; the field names match that query's column aliases. number
        /// and numberex hold the chat's handles joined with ';'.
        /// </summary>
        internal class DBThreadRecord
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public string room_name;
            [Obfuscation]
            public string service_name;//SMS iMessage
            [Obfuscation]
            public int msgcount;
            [Obfuscation]
            public int unread_count;
            [Obfuscation]
            public int lastmsgid;
            [Obfuscation]
            public byte[] properties;
            [Obfuscation]
            public string number;
            [Obfuscation]
            public string numberex;
            [Obfuscation]
            public string text;
            [Obfuscation]
            public string subject;
            [Obfuscation]
            public long date;
            [Obfuscation]
            public string account_id;
            [Obfuscation]
            public string account_login;
            [Obfuscation]
            public string group_id;

            public DBThreadRecord() { }

            /// <summary>
            /// Copies the row into an IOSThreadRecord. date is seconds since 2001, so it goes
            /// through DateTimeFrom2001. A chat counts as read when no incoming message is unread.
            /// Example: number "a;b" gives numbers ["a","b"]. A null number leaves numbers
            /// untouched.
            /// </summary>
            public void Fill(IOSThreadRecord record)
            {
                record.id = this.id;
                record.msgcount = this.msgcount;
                record.unreadcount = this.unread_count;
                record.snippet = this.text;
                // The service match ignores case, so "imessage" also marks the thread as iMessage.
                record.ismadrid = string.Equals(this.service_name, "iMessage", StringComparison.CurrentCultureIgnoreCase);
                record.time = DateTimeUtils.DateTimeFrom2001(this.date);
                record.read = (this.unread_count == 0);

                if (number != null)
                {
                    record.numbers = this.number.Split(';');
                }
                record.roomName = this.room_name;
                record.accountId = this.account_id;
                record.accountLogin = this.account_login;
                record.group_id = this.group_id;

                //try to fill time from CKPlaceholder node by security
                if (this.properties != null)
                {
                    // A chat with no messages has date 0. In that case the time falls back to the
                    // placeholder time in the chat's property list, which is in seconds since
                    // 1970. A property list that is not a dictionary, or has no such key (read as
                    // 0), keeps the 2001-based time.
                    NSPropertyList property = PListHelper.PropFromPlist(this.properties);
                    if (property.ContectType == NSDataType.Dictionary)
                    {
                        double dt = property.ContentDict.TryGetValue("CKPlaceholderTimeSince1970Property", 0d);
                        if (this.date == 0 && dt != 0)
                        {
                            record.time = DateTimeUtils.DateTimeFrom1970(dt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One row of the message queries, with the handle id aliased as number.
        /// </summary>
        internal class DBSmsRecord
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public string guid;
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
            public bool is_read;
            [Obfuscation]
            public int error;
            [Obfuscation]
            public int flags;
            [Obfuscation]
            public bool is_from_me;
            [Obfuscation]
            public bool is_sent;
            [Obfuscation]
            public byte[] attributedBody;
            [Obfuscation]
            public byte[] attachmentInfo;

            public DBSmsRecord() { }

            /// <summary>
            /// Converts a message row. Send state comes from three flags. Incoming messages are
            /// Received. Outgoing messages are Sent if is_sent is set, or Failed if error is
            /// non-zero. An outgoing message with neither flag keeps the record's existing
            /// sendstate.
            /// </summary>
            public void Fill(IOSSmsRecord record)
            {
                record.id = this.id;
                record.guid = this.guid;
                record.subject = this.subject;
                record.text = this.text;
                record.number = this.number;
                record.read = this.is_read;
                record.error = this.error;
                record.attributedBody = this.attributedBody;

                record.time = DateTimeUtils.DateTimeFrom2001(date);
                if (is_from_me)
                {
                    if (this.is_sent)
                    {
                        record.sendstate = SmsSendState.Sent;;
                    }
                    else if (error != 0)
                    {
                        record.sendstate = SmsSendState.Failed;
                    }
                }
                else
                {
                    record.sendstate = SmsSendState.Received;
                }
                // Only "iMessage" maps to SmsType.IOS. "SMS", any other service, and a null
                // service all map to Android.
                switch (service)
                {
                    case "SMS": record.smstype = SmsType.Android; break;
                    case "iMessage": record.smstype = SmsType.IOS; break;
                    default: record.smstype = SmsType.Android; break;
                }
            }
        }

        /// <summary>
        /// Row for the attachment table, built from an attachment's IOSAttachmentRecord. The cast
        /// assumes attach.Record holds that type.
        /// </summary>
        internal class AttachmentTable
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string guid;
            [Obfuscation]
            public long created_date;
            [Obfuscation]
            public long start_date;
            [Obfuscation]
            public string filename;
            [Obfuscation]
            public string uti;
            [Obfuscation]
            public string mime_type;
            [Obfuscation]
            public int transfer_state;
            [Obfuscation]
            public int is_outgoing;
            [Obfuscation]
            public byte[] user_info;
            [Obfuscation]
            public string transfer_name;
            [Obfuscation]
            public long total_bytes;

            public AttachmentTable(Attachment attach)
            {
                IOSAttachmentRecord record = (IOSAttachmentRecord)attach.Record;
                ROWID = record.id;
                guid = record.guid;
                created_date = (long)DateTimeUtils.ToEpoch2001(record.createTime);
                start_date = (long)DateTimeUtils.ToEpoch2001(record.modifiedTime);
                filename = record.path;
                // Paths under the mobile home are stored in home-relative form. For example
                // "/var/mobile/Library/SMS/a.jpg" becomes "~/" combined with "Library/SMS/a.jpg".
                if (!string.IsNullOrEmpty(filename) && filename.StartsWith("/var/mobile/"))
                {
                    filename = UnixPath.Combine("~/", filename.Substring("/var/mobile/".Length));
                }
                transfer_name = record.text;
                // The UTI comes from the MIME type when there is one, otherwise from the file
                // extension. If both are empty, uti stays null.
                if (!string.IsNullOrEmpty(record.mimeType))
                {
                    uti = MimeTypes.UTIByMimeType(record.mimeType);
                }
                else if (!string.IsNullOrEmpty(record.extension))
                {
                    uti = MimeTypes.UTIByExtension(record.extension);
                }
                mime_type = record.mimeType;
                // transfer_state and is_outgoing are written as fixed values for every attachment
                // row.
                transfer_state = 5;
                is_outgoing = 0;
                total_bytes = record.fileSize;
                // A record without a size falls back to the size of the local file.
                if (total_bytes == 0) total_bytes = attach.LocalFileSize;
            }
        }

        /// <summary>
        /// Chat row built from a thread. The constructor also writes generated ids back into the
        /// record and seeds shared account values on thread.Owner.
        /// </summary>
        [XmlRoot("chat")]
        internal class ChatTable   //iOS7之后，会话管理表
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string guid;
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
            public string service_name;//"iMessage";
            [Obfuscation]
            public string room_name;
            [Obfuscation]
            public string account_login;
            [Obfuscation]
            public int is_archived;//0;
            [Obfuscation]
            public string last_addressed_handle;
            [Obfuscation]
            public string display_name;
            [Obfuscation]
            public string group_id;

            /// <summary>
            /// The first missing group_id is filled with an upper-case GUID. That value is written
            /// back to record, so rebuilding the row reuses it.
            /// </summary>
            public ChatTable(SmsThread thread, IOSThreadRecord record)
            {
                ROWID = record.id;
                room_name = (record.roomName);

                if (String.IsNullOrEmpty(record.group_id))
                {
                    record.group_id = Guid.NewGuid().ToString().ToUpper();
                }
                group_id = record.group_id;

                bool ismadrid = thread.IsMadrid;

                DeviceInfo info = thread.Owner.Device.DeviceInfo;
                // Devices without telephony can only hold iMessage chats. Both the local flag and
                // thread.IsMadrid are switched.
                if (info.TelephonyCapability == false)
                {
                    ismadrid = true;
                    thread.IsMadrid = true;
                }
                state = 3;
                is_archived = 0;
                if (ismadrid)
                {
                    service_name = "iMessage";

                    // Missing account values come from the owner. In the other direction, the
                    // first chat that carries an account seeds the owner's empty fields. Later
                    // chats and MessageTable rows then use that same account.
                    if (String.IsNullOrEmpty(record.accountId))
                    {
                        record.accountId = thread.Owner.giMsgAccount_id;
                    }
                    if (String.IsNullOrEmpty(record.accountLogin))
                    {
                        record.accountLogin = thread.Owner.giMsgAccount_login;
                    }
                    account_id = record.accountId;
                    account_login = record.accountLogin;
                    last_addressed_handle = account_login;

                    if (String.IsNullOrEmpty(thread.Owner.giMsgAccount_id) && !String.IsNullOrEmpty(account_id))
                        thread.Owner.giMsgAccount_id = account_id;

                    if (String.IsNullOrEmpty(thread.Owner.giMsgAccount_login) && !String.IsNullOrEmpty(account_login))
                        thread.Owner.giMsgAccount_login = account_login;
                }
                else
                {
                    service_name = "SMS";
                    // An SMS login is created once and stored on the owner, so every later SMS
                    // chat and message reuses it. It is "E:" followed by the number when the chat
                    // has exactly one number, and plain "E:" otherwise.
                    if (!String.IsNullOrEmpty(thread.Owner.gSMSAccount_login))
                    {
                        account_login = thread.Owner.gSMSAccount_login;
                    }
                    else
                    {
                        if (record.numbers != null && record.numbers.Length > 1)
                            account_login = "E:";
                        else if (record.numbers != null && record.numbers.Length == 1)
                            account_login = "E:" + record.numbers[0];
                        else
                            account_login = "E:";
                        thread.Owner.gSMSAccount_login = account_login;
                    }

                    // Same idea for the account id: the first SMS chat generates an upper-case
                    // GUID, and later chats reuse it from the owner.
                    if (!String.IsNullOrEmpty(thread.Owner.gSMSAccount_id))
                        account_id = thread.Owner.gSMSAccount_id;
                    else
                    {
                        account_id = Guid.NewGuid().ToString().ToUpper();
                        thread.Owner.gSMSAccount_id = account_id;
                    }
                }

                // More than one number makes a group chat. Its identifier and guid use the room
                // name, and its guid has the form "<service>;+;<room>".
                if (record.numbers != null && record.numbers.Length > 1)
                {
                    style = 43;
                    if (string.IsNullOrEmpty(record.roomName))
                    {
                        // A missing room name is generated from 8 random bytes read as a UInt64,
                        // padded to at least 17 digits, and cut to 21 characters. For example, the
                        // value 42 gives "chat00000000000000042". The result is written back to
                        // record.roomName.
                        byte[] dbytes = new byte[8];
                        Random rdm = new Random(Guid.NewGuid().GetHashCode());
                        rdm.NextBytes(dbytes);
                        record.roomName = string.Format("chat{0:d17}", BitConverter.ToUInt64(dbytes, 0)).Substring(0, 21);
                    }
                    chat_identifier = record.roomName;
                    room_name = record.roomName;

                    guid = $"{service_name};+;{record.roomName}";

                    // The placeholder time is stored only for a real thread time, so a chat
                    // without messages can still report a date when read back.
                    if (thread.Time != DateTime.MinValue)
                    {
                        NSDictionary dic = new NSDictionary();
                        dic.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                        properties = PListHelper.ToPlist(dic);
                    }
                }
                else if (record.numbers != null && record.numbers.Length == 1)
                {
                    // A one-to-one chat is keyed by its number, normalised for the device's
                    // region. Its guid has the form "<service>;-;<number>".
                    style = 45;
                    var number = record.numbers[0];
                    var cultureNum = SMSUtils.ActionCultureNum(thread.Owner.Device.DeviceInfo.TwoLetterRegionName, number, true);
                    chat_identifier = cultureNum;
                    guid = $"{service_name};-;{cultureNum}";

                    // The properties record the previous account for this service as well as the
                    // placeholder time. Unlike the group branch, the time is written even when
                    // thread.Time is MinValue.
                    NSDictionary propertiesDic = new NSDictionary();
                    NSDictionary previousAccounts = new NSDictionary();
                    propertiesDic.Add("CKChatPreviousAccountsDictionaryKey", previousAccounts);
                    propertiesDic.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                    previousAccounts.Add(service_name, account_id);
                    properties = PListHelper.ToPlist(propertiesDic);
                }
                else if (thread.Time != DateTime.MinValue)
                {
                    NSDictionary propertiesDic = new NSDictionary();
                    propertiesDic.Add("CKPlaceholderTimeSince1970Property", DateTimeUtils.ToEpoch1970(thread.Time));
                    properties = PListHelper.ToPlist(propertiesDic);
                }
            }
        }
        /// <summary>
        /// Row of the handle table, read by QueryHandle with "select *".
        /// </summary>
        internal class HandleTable//联系人表 
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string id;
            [Obfuscation]
            public string country;
            [Obfuscation]
            public string service;
            [Obfuscation]
            public string uncanonicalized_id;
        }
        /// <summary>
        /// Message row built from an SmsItem and its IOSSmsRecord. Fields marked 0 or NULL keep
        /// their default values.
        /// </summary>
        internal class MessageTable //短信主表
        {
            [Obfuscation]
            public int ROWID;
            [Obfuscation]
            public string guid;
            [Obfuscation]
            public string text;
            [Obfuscation]
            public int replace;
            [Obfuscation]
            public string service_center;
            [Obfuscation]
            public int handle_id;	//0
            [Obfuscation]
            public string subject;
            [Obfuscation]
            public string country;
            [Obfuscation]
            public byte[] attributedBody;
            [Obfuscation]
            public int version;
            [Obfuscation]
            public int type;
            [Obfuscation]
            public string service;
            [Obfuscation]
            public string account;
            [Obfuscation]
            public string account_guid;
            [Obfuscation]
            public int error;
            [Obfuscation]
            public long date;
            [Obfuscation]
            public long date_read;
            [Obfuscation]
            public long date_delivered;//0
            [Obfuscation]
            public int is_delivered;
            [Obfuscation]
            public int is_finished;
            [Obfuscation]
            public int is_emote;
            [Obfuscation]
            public int is_from_me;
            [Obfuscation]
            public int is_empty;//0
            [Obfuscation]
            public int is_delayed;//0
            [Obfuscation]
            public int is_auto_reply;//0
            [Obfuscation]
            public int is_prepared;
            [Obfuscation]
            public int is_read;
            [Obfuscation]
            public int is_system_message;//0
            [Obfuscation]
            public int is_sent;
            [Obfuscation]
            public int has_dd_results;
            [Obfuscation]
            public int is_service_message;//0
            [Obfuscation]
            public int is_forward;//0
            [Obfuscation]
            public int was_downgraded;//0
            [Obfuscation]
            public int is_archive;//0
            [Obfuscation]
            public int cache_has_attachments;
            [Obfuscation]
            public string cache_roomnames;
            [Obfuscation]
            public int was_data_detected;
            [Obfuscation]
            public int was_deduplicated;//0
            [Obfuscation]
            public int is_audio_message;//0
            [Obfuscation]
            public int is_played;//0
            [Obfuscation]
            public int date_played;//0
            [Obfuscation]
            public int item_type;//0
            [Obfuscation]
            public int other_handle;	     //0
            [Obfuscation]
            public string group_title;	//NULL
            [Obfuscation]
            public int group_action_type;	//0
            [Obfuscation]
            public int share_status = 0;
            [Obfuscation]
            public int share_direction = 0;
            [Obfuscation]
            public int is_expirable = 0;
            [Obfuscation]
            public int expire_state = 0;
            [Obfuscation]
            public int message_action_type = 0;
            [Obfuscation]
            public int message_source = 0;

            public MessageTable(SmsItem item, IOSSmsRecord record)
            {
                ROWID = record.id;

                // A missing guid becomes an upper-case GUID and is written back to the record, so
                // the record and the row agree.
                if (String.IsNullOrEmpty(record.guid))
                {
                    record.guid = Guid.NewGuid().ToString().ToUpper();
                }
                guid = record.guid;

                text = (record.text);
                subject = (record.subject);
                date = (long)DateTimeUtils.ToEpoch2001(item.Time);
                // A message marked read but lacking a read time gets the current time. That time
                // is also kept on the record.
                if (record.read && record.readTime == DateTime.MinValue)
                {
                    record.readTime = DateTime.Now;
                }
                date_read = (long)DateTimeUtils.ToEpoch2001(record.readTime);
                date_delivered = (long)DateTimeUtils.ToEpoch2001(record.deliveredTime);

                version = 10;
                error = record.error;

                is_finished = 1;
                was_data_detected = 1;
                // is_from_me is 0 only for Received, so Failed and other outgoing states count as
                // from me. Delivery is taken from the record being Sent or from the item's own
                // SendState being Delivered.
                is_sent = record.sendstate == SmsSendState.Sent ? 1 : 0;   //是发送
                is_read = record.read ? 1 : 0;
                is_from_me = record.sendstate == SmsSendState.Received ? 0 : 1;         //发送 1
                is_delivered = record.sendstate == SmsSendState.Sent || item.SendState == SmsSendState.Delivered ? 1 : 0;
                has_dd_results = 0;
                handle_id = record.handle_id;
                {
                    DeviceInfo info = item.Thread.Owner.Device.DeviceInfo;
                    country = info.TwoLetterRegionName;

                    // As in ChatTable, devices without telephony force iMessage. Here the change
                    // is written to record.smstype.
                    if (info.TelephonyCapability == false)
                    {
                        record.smstype = SmsType.IOS;
                    }

                    // Account values come from the owner fields that ChatTable filled, so the chat
                    // row should be built first.
                    if (record.smstype == SmsType.IOS)
                    {
                        service = "iMessage";
                        account = item.Thread.Owner.giMsgAccount_login;
                        account_guid = item.Thread.Owner.giMsgAccount_id;
                    }
                    else {
                        service = "SMS";
                        account = item.Thread.Owner.gSMSAccount_login;
                        account_guid = item.Thread.Owner.gSMSAccount_id;
                    }

                    attributedBody = record.attributedBody;

                    cache_has_attachments = (item.Attachments.Count > 0 ? 1 : 0);
                    if (cache_has_attachments != 0)
                    {
                        if (string.IsNullOrEmpty(text) || text.IndexOf('\uFFFC') < 0)
                        {
                            StringBuilder _textstr = new StringBuilder();
                            foreach (Attachment att in item.Attachments)
                            {
                                if (!att.IsFile)//非文件
                                {
                                    _textstr.Append(att.Title);
                                }
                                else {
                                    _textstr.Append('\uFFFC');
                                }
                            }
                            text = _textstr.ToString();
                        }

                        if (attributedBody == null)
                        {
                            attributedBody = SMSUtils.GenerateAttachmentAttributedBody(item.Attachments);
                        }
                    }

                    // With no attachments and no stored body, the original record.text is archived
                    // into attributedBody.
                    if (attributedBody == null && !string.IsNullOrEmpty(record.text))
                    {
                        NSArchiver archive = new NSArchiver();
                        archive.Add(record.text);
                        attributedBody = archive.GetAttributeBody;
                    }
                }
            }
        }
        /// <summary>
        /// Join row linking a chat to a message.
        /// </summary>
        internal class ChatMesageTable  //会话消息索引表
        {
            [Obfuscation]
            public int chat_id;
            [Obfuscation]
            public int message_id;

            public ChatMesageTable() { }
        }

        /// <summary>
        /// Join row linking a chat to a handle.
        /// </summary>
        internal class ChatHandleTable //会话联系人表
        {
            [Obfuscation]
            public int chat_id;
            [Obfuscation]
            public int handle_id;
        }

        /// <summary>
        /// Join row linking a message to an attachment.
        /// </summary>
        public class MessageAttachmentTable //会话消息附件索引表
        {
            [Obfuscation]
            public int message_id;
            [Obfuscation]
            public int attachment_id;
        }

        /// <summary>
        /// Scalar SQL function "read" returns its argument as an int. It returns 33 when called
        /// with no argument.
        /// </summary>
        [SQLiteFunction(Name = "read", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class read : SQLiteFunction  //表示未读消息
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 1) return 33;
                return Convert.ToInt32(args[0]);
            }
        }

        /// <summary>
        /// Scalar SQL function that returns its single argument as a string, or an empty string
        /// when no argument is given.
        /// </summary>
        [SQLiteFunction(Name = "delete_attachment_path", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class delete_attachment_path : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 1) return string.Empty;
                return Convert.ToString(args[0]);
            }
        }
        /// <summary>
        /// Returns true only when the first argument converts to a positive int and the second
        /// argument's text is non-empty. Any conversion error, or fewer than two arguments, gives
        /// false.
        /// </summary>
        [SQLiteFunction(Name = "before_delete_attachment_path", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class before_delete_attachment_path : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                bool namexist = true;
                if (args.Length < 2) return false;
                try
                {
                    int is_outgoing = Convert.ToInt32(args[0]);
                    if (String.IsNullOrEmpty(args[1].ToString()) || is_outgoing <= 0)
                    {
                        namexist = false;
                    }
                }
                catch
                {
                    namexist = false;
                }
                return namexist;
            }
        }
        #endregion

        /// <summary>
        /// Major version picks the count, message and attachment query variants.
        /// </summary>
        private Version iOSVersion;
        private string dbPath;
        /// <summary>
        /// Owned by this instance and released by Dispose(true).
        /// </summary>
        private SqliteHelper helper;

        #region Ctor&Dtor
        /// <summary>
        /// Runs once per process, before the first instance creates its SqliteHelper. The lock on
        /// SqliteHelper.SyncRoot serialises registration with other users of that lock.
        /// </summary>
        static SMSDB6()
        {
            lock (SqliteHelper.SyncRoot)
            {
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(read));
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(delete_attachment_path));
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(before_delete_attachment_path));
            }
        }

        /// <summary>
        /// 支持SMSDB的构建，根据不同的iOS创建不同的SMSDB实例
        /// </summary>
        public SMSDB6(Version iOSVersion, String dbPath)
        {
            this.iOSVersion = iOSVersion;
            this.dbPath = dbPath;
            // LogCallbackException is passed so that exceptions thrown inside callbacks, such as
            // the registered functions, are logged.
            helper = new SqliteHelper(this.dbPath, SQLiteConnectionFlags.LogCallbackException);
        }
        /// <summary>
        /// The finalizer passes false, which releases nothing, because the helper is a managed
        /// object.
        /// </summary>
        ~SMSDB6()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Safe to call twice only as far as SqliteHelper.Dispose is. The helper field is not
        /// cleared.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing && helper != null) helper.Dispose();
        }
        #endregion

        #region sql command
        const string SmsCountQuerySql = "select count(*) from message";
        /// <summary>
        /// From iOS 8 on, only rows with item_type 0 are counted.
        /// </summary>
        const string SmsCountQueryIOS8Sql = "select count(*) from message where message.item_type = 0";
        const string SMSHandleQuerySql = "select * from handle where id=@id and service=@service";
        /// <summary>
        /// Groups the handles of each chat into ';'-joined number and numberex, and counts messages
        /// and unread incoming messages per chat. Chats are sorted by that date, newest first, then
        /// by ROWID. room_name falls back to chat_identifier, which gives one-to-one chats a merge
        /// key in GetThreads.
        /// </summary>
        const string SMSThreadsQuerySql = "select chat.ROWID as id, chat.properties, chat.service_name, ifnull(chat.room_name, chat.chat_identifier) as room_name, chat.properties, chat.account_id, chat.account_login, chat_msg_stat.msgcount, chat_msg_stat.unread_count,chat_msg_stat.lastmsgid, chat_msg_stat.text, chat_msg_stat.subject, chat_msg_stat.date, handle.number, handle.numberex  from chat left outer join (select chat_handle_join.chat_id as chat_id, group_concat(handle.id, ';') as number, group_concat(handle.uncanonicalized_id,';') as numberex from chat_handle_join left outer join handle on chat_handle_join.handle_id=handle.ROWID group by chat_handle_join.chat_id) handle on chat.ROWID=handle.chat_id left outer join (select chat_message_join.chat_id, count(msg.ROWID) as msgcount, count(case when msg.is_read = 0 and msg.is_from_me = 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.[subject] as subject, msg.date as date from chat_message_join left outer join message msg on msg.ROWID = chat_message_join.message_id group by chat_message_join.chat_id) chat_msg_stat on chat.ROWID = chat_msg_stat.chat_id order by chat_msg_stat.date desc, chat.ROWID desc";
        const String SMSItemsQuerySql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id";
        const String SMSThreadItemsQuerySql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where chat_message_join.chat_id=@chat_id";
        /// <summary>
        /// Same as SMSThreadItemsQuerySql, but keeps only messages with item_type 0 for iOS 8 and
        /// later.
        /// </summary>
        const String SMSThreadItemsQueryIOS8Sql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where message.item_type=0 and chat_message_join.chat_id=@chat_id";
        const String SMSAttachmentQueryiOS7Sql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";
        /// <summary>
        /// From iOS 7 on, the query also reads transfer_name (as name) and total_bytes.
        /// </summary>
        const String SMSMessageAttachmentiOS7QuerySql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";
        const String SMSAttachmentQueryiOS6Sql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";
        /// <summary>
        /// The iOS 6 form has no transfer_name or total_bytes columns.
        /// </summary>
        const String SMSMessageAttachmentiOS6QuerySql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        /// <summary>
        /// Chats are processed in query order, newest first. Each one-to-one chat is registered
        /// under its room name, or "" when that is null. A later row with the same key adds its
        /// ROWID to the first thread's Ids instead of making a new thread. Group chats are never
        /// used as a merge target. Chats whose converted time is DateTime.MinValue are dropped.
        /// </summary>
        public IList<IOSThreadRecord> GetThreads()
        {
            var threads = new List<IOSThreadRecord>();
            IList<DBThreadRecord> dbThreads = QueryThreads();
            Dictionary<string, IOSThreadRecord> threadsByRoom = new Dictionary<string, IOSThreadRecord>();
            foreach (DBThreadRecord record in dbThreads)
            {
                var mergeKey = record.room_name == null ? string.Empty : record.room_name;
                IOSThreadRecord rec;
                if (threadsByRoom.TryGetValue(mergeKey, out rec))
                {
                    rec.Ids.Add(record.id);
                }
                else
                {
                    IOSThreadRecord thread = new IOSThreadRecord();
                    record.Fill(thread);
                    if (thread.time != DateTime.MinValue)
                    {
                        threads.Add(thread);
                        thread.Ids.Add(record.id);
                        if (thread.numbers != null && thread.numbers.Length == 1)
                        {
                            threadsByRoom.Add(mergeKey, thread);
                        }
                    }
                }
            }
            return threads;
        }
        public IList<IOSSmsRecord> GetItems()
        {
            List<IOSSmsRecord> sms = new List<IOSSmsRecord>();
            IList<DBSmsRecord> dbSMSs = QueryItems();
            foreach (DBSmsRecord record in dbSMSs)
            {
                IOSSmsRecord smsRecord = new IOSSmsRecord();
                record.Fill(smsRecord);
                sms.Add(smsRecord);
            }
            return sms;
        }

        /// <summary>
        /// An empty Ids list is seeded with the thread's own id. Messages from every merged chat id
        /// are gathered and tagged with thread.Id as chat_id. They are sorted with TimeComparer
        /// only when more than one chat was merged.
        /// </summary>
        public IList<IOSSmsRecord> GetItems(SmsThread thread)
        {
            List<IOSSmsRecord> sms = new List<IOSSmsRecord>();
            if (thread.Record.Ids != null && thread.Record.Ids.Count == 0)
            {
                thread.Record.Ids.Add(thread.Id);
            }

            foreach (int tid in thread.Record.Ids)
            {
                IList<DBSmsRecord> dbSMSs = QueryItems(tid);
                foreach (var record in dbSMSs)
                {

                    IOSSmsRecord smsRecord = new IOSSmsRecord();
                    record.Fill(smsRecord);
                    smsRecord.chat_id = thread.Id;
                    sms.Add(smsRecord);
                }
            }
            if (thread.Record.Ids.Count > 1)
                sms.Sort(TimeComparer);
            return sms;
        }

        /// <summary>
        /// Attachments are read with the query for the database's iOS version, then aligned with
        /// the message body.
        /// </summary>
        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath)
        {
            IList<DBAttachmentRecord> dbAttachment;
            if (this.iOSVersion.Major >= 7)
            {
                dbAttachment = QueryiOS7Attachments(smsItem.Id);
            }
            else
            {
                dbAttachment = QueryiOS6Attachments(smsItem.Id);
            }

            return ConvertAttachments(smsItem, smsRootPath, dbAttachment);
        }

        /// <summary>
        /// Skips null and empty filenames. Any error returns null rather than an empty list.
        /// </summary>
        public IList<String> GetAllAttachmentFileFullNameList()
        {
            try
            {
                String strSql = "select filename from attachment";
                List<String> attachmentFileList = new List<string>();
                using (SQLiteDataReader reader = helper.ExecuteReader(strSql))
                {
                    while (reader.Read())
                    {
                        String fileName = reader.IsDBNull(0) ? null : reader.GetString(0);
                        if (String.IsNullOrEmpty(fileName))
                            continue;
                        else
                            attachmentFileList.Add(fileName);
                    }
                }
                return attachmentFileList;
            }
            catch
            {
                return null;
            }
        }

        IList<IOSAttachmentRecord> ConvertAttachments(SmsItem smsItem, string smsRootPath, IList<DBAttachmentRecord> attachmentRecords)
        {
            List<IOSAttachmentRecord> attachments = new List<IOSAttachmentRecord>();

            if (smsItem.Body != null && attachmentRecords != null && attachmentRecords.Count > 0)
            {
                int attachmentIndex = 0;
                StringBuilder sbuilder = new StringBuilder();
                foreach (char c in smsItem.Body)
                {
                    if (c == '\uFFFC')
                    {
                        if (sbuilder.Length > 0)
                        {
                            string otherString = sbuilder.ToString();
                            IOSAttachmentRecord textAttachment = new IOSAttachmentRecord();
                            DBAttachmentRecord otherAttach = new DBAttachmentRecord(otherString);
                            otherAttach.Fill(smsItem, textAttachment, smsRootPath);
                            attachments.Add(textAttachment);

                            sbuilder.Remove(0, sbuilder.Length);
                        }
                        if (attachmentRecords != null && attachmentRecords.Count - 1 >= attachmentIndex)
                        {
                            DBAttachmentRecord dbAttach = attachmentRecords[attachmentIndex];
                            IOSAttachmentRecord ios_attach = new IOSAttachmentRecord();
                            dbAttach.Fill(smsItem, ios_attach, smsRootPath);
                            attachments.Add(ios_attach);
                        }
                        attachmentIndex++;
                    }
                    else
                        sbuilder.Append(c);
                }

                if (attachmentRecords != null && attachmentRecords.Count > 0 && sbuilder.Length > 0)
                {
                    String otherString = sbuilder.ToString();
                    IOSAttachmentRecord attachment = new IOSAttachmentRecord();
                    DBAttachmentRecord otherAttach = new DBAttachmentRecord(otherString);
                    otherAttach.Fill(smsItem, attachment, smsRootPath);
                    attachments.Add(attachment);
                }
                // The builder was cleared at the last placeholder, so Body is left holding only
                // the text after it, "there" in the example above.
                smsItem.Body = sbuilder.ToString();
            }
            else if (smsItem.Body != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char c in smsItem.Body)
                {
                    if (c != '\uFFFC')
                        sb.Append(c);
                }
                smsItem.Body = sb.ToString();
            }
            return attachments;
        }

        /// <summary>
        /// On iOS 8 and later, only messages with item_type 0 are counted.
        /// </summary>
        public int GetMsgCount()
        {
            string sql = SmsCountQuerySql;
            if (this.iOSVersion.Major >= 8)
            {
                sql = SmsCountQueryIOS8Sql;
            }
            return this.helper.ExecuteIntScalar(sql);
        }
        IList<HandleTable> QueryHandle(String id, String service)
        {
            return helper.ExecuteDataList<HandleTable>(SMSHandleQuerySql,
                new SQLiteParameter("@id", id),
                new SQLiteParameter("@service", service));
        }

        object QueryChatByGuid(String guid)
        {
            return helper.ExecuteScalar("select ROWID from chat where guid=@guid",
                new SQLiteParameter("@guid", guid));
        }
        IList<DBThreadRecord> QueryThreads()
        {
            return helper.ExecuteDataList<DBThreadRecord>(SMSThreadsQuerySql);
        }

        IList<DBSmsRecord> QueryItems()
        {
            return helper.ExecuteDataList<DBSmsRecord>(SMSItemsQuerySql);
        }
        /// <summary>
        /// iOS 8 and later list only item_type 0 messages of the chat.
        /// </summary>
        IList<DBSmsRecord> QueryItems(int threadId)
        {
            string sql = SMSThreadItemsQuerySql;
            if (this.iOSVersion.Major >= 8)
            {
                sql = SMSThreadItemsQueryIOS8Sql;
            }
            return helper.ExecuteDataList<DBSmsRecord>(sql,
                new SQLiteParameter("@chat_id", threadId));
        }
        IList<DBAttachmentRecord> QueryiOS7Attachments(int msgItemId)
        {
            return helper.ExecuteDataList<DBAttachmentRecord>(SMSMessageAttachmentiOS7QuerySql,
                new SQLiteParameter("@msg_id", msgItemId));
        }
        IList<DBAttachmentRecord> QueryiOS6Attachments(int msgItemId)
        {
            return helper.ExecuteDataList<DBAttachmentRecord>(SMSMessageAttachmentiOS6QuerySql,
                new SQLiteParameter("@msg_id", msgItemId));
        }
        /// <summary>
        /// Narrows SQLite's 64-bit row id to int.
        /// </summary>
        int GetLastInsertRowId()
        {
            return (int)this.helper.GetLastInsertRowId();
        }

        /// <summary>
        /// Removes a chat together with its message and handle join rows.
        /// </summary>
        static readonly string[] DeleteThreadSqls = new string[] 
        {
            "delete from chat where ROWID=@id;", "delete from chat_message_join where chat_id=@id", "delete from chat_handle_join where chat_id=@id"
        };
        /// <summary>
        /// The attachment delete reads message_attachment_join, so it must run before the join rows
        /// for the message are deleted. Otherwise the subquery finds nothing and the attachment
        /// rows are left behind.
        /// </summary>
        static readonly string[] DeleteSMSSqls = new string[] 
        {
            "delete from message where ROWID=@id", "delete from chat_message_join where message_id=@id", "delete from attachment where ROWID in (select attachment_id from message_attachment_join where message_id=@id)", "delete from message_attachment_join where message_id=@id"
        };

        static readonly string[] DeleteAttachmentSqls = new string[] 
        {
            "delete from attachment where ROWID=@id", "delete from message_attachment_join where attachment_id=@id"
        };

        /// <summary>
        /// Empties every table this class reads or writes, including the join tables.
        /// </summary>
        static readonly string[] ClearAllSqls = new string[] 
        {
            "delete from chat", "delete from chat_message_join", "delete from chat_handle_join", "delete from handle", "delete from message", "delete from attachment", "delete from message_attachment_join"
        };
        #endregion
    }
}
