/*
 * Reads an older iOS SMS SQLite database (msg_group, group_member, message and msg_pieces tables)
 * and turns its rows into thread, message and attachment records. The public Get methods run the
 * query constants through one shared SqliteHelper, load rows into the nested DB*Record classes,
 * and each record's Fill copies them into IOS*Record objects. The *Table classes go the other way:
 * they build row-shaped objects from thread, message and attachment models. The static constructor
 * registers custom SQL functions once per process, and the instance owns its helper until Dispose.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Xml.Schema;
using System.Data.SQLite;
using System.Threading;

using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Lockdown;
using ZALRELIN.Device.IOS.Connection;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed partial class SMSDB4 : ISMSDB, IDisposable
    {
        #region constructor and destructor
        static SMSDB4()
        {
            // Registration happens under SqliteHelper.SyncRoot, so it cannot interleave with other
            // code that locks the same object.
            lock (SqliteHelper.SyncRoot)
            {
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(read));
                SQLiteFunctionHelper.SafeRegisterFunction(typeof(delete_attachment_path));
            }
        }

        /// <summary>
        /// The helper is opened on dbPath here, and every later query in this class goes through
        /// it, so the instance must not be used after Dispose.
        /// </summary>
        public SMSDB4(Version iOSVersion, string dbPath)
        {
            this.iOSVersion = iOSVersion;
            this.dbPath = dbPath;
            helper = new SqliteHelper(this.dbPath, SQLiteConnectionFlags.LogCallbackException);
        }
        ~SMSDB4()
        {
            // The finalizer passes false, so it never touches the managed helper, which may
            // already have been finalized.
            Dispose(false);
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // The helper is released only on an explicit Dispose call; the field is not cleared
            // afterwards.
            if (disposing && helper != null) helper.Dispose();
        } 
        #endregion

        #region sms delete operation

        /// <summary>
        /// These are raw values of the message.flags column. DBSmsRecord.Fill reads them and
        /// MessageTable writes them. None and UnRead share the value 0, so a switch case for one
        /// also matches the other.
        /// </summary>
        public enum SMSFlags
        {
            /// <summary>
            ///  	Not seen or read
            /// </summary>
            None = 0,
            /// <summary>
            /// Not seen or read
            /// </summary>
            UnRead = 0,
            /// <summary>
            ///  	Successfully seen or read on this device
            /// </summary>
            Read = 2,
            /// <summary>
            ///  	Outbound iMessage successfully sent
            /// </summary>
            Sent = 3,
            /// <summary>
            ///  	5	Unknown - 5 found on messages received by another party and read on this device
            /// </summary>
            Sent5 = 5,
            /// <summary>
            ///  	A generic error has occurred, which could mean no network connection
            /// </summary>
            SentError = 33,

            /// <summary>
            /// DBSmsRecord.Fill treats this value like SentError and maps it to SentFailed.
            /// </summary>
            SentError2 = 35,
            
            /// <summary>
            ///  	Message will be sent as a traditional text message (possibly because it was sent to a non-iMessage recipient)
            /// </summary>
            SentAsText = 16387
        }
        #endregion

        /// <summary>
        /// Only checks that the file is present on disk; it does not open the database.
        /// </summary>
        public bool Exists { get { return File.Exists(dbPath); } }

        private Version iOSVersion;
        private string dbPath;
        private SqliteHelper helper;

        public IList<IOSThreadRecord> GetThreads()
        {
            List<IOSThreadRecord> threads = new List<IOSThreadRecord>();

            // Each group row is converted, and only threads whose converted time differs from
            // DateTime.MinValue are kept, so the result can be shorter than the number of rows.
            IList<DBThreadRecord> threadRecords = QueryThreads();
            foreach (DBThreadRecord item in threadRecords)
            {
                IOSThreadRecord threadRecord = new IOSThreadRecord();
                item.Fill(threadRecord);

                if (threadRecord.time != DateTime.MinValue)
                {
                    threads.Add(threadRecord);
                    // Records the database row id in the thread's Ids list; GetItems(SmsThread)
                    // later queries messages once per id in that list.
                    threadRecord.Ids.Add(item.id);
                }
            }


            return threads;
        }

        public IList<IOSSmsRecord> GetItems()
        {
            List<IOSSmsRecord> items = new List<IOSSmsRecord>();

            IList<DBSmsRecord> smsRecords = QueryItems();
            foreach (DBSmsRecord item in smsRecords)
            {
                IOSSmsRecord smsRecord = new IOSSmsRecord();
                item.Fill(smsRecord);
                items.Add(smsRecord);
            }

            return items;
        }

        public IList<IOSSmsRecord> GetItems(SmsThread thread)
        {
            // An empty Ids list is seeded with the thread's own Id, so the loop below still
            // queries that group. A list that already holds ids is left unchanged.
            if (thread.Record.Ids != null && thread.Record.Ids.Count == 0)
            {
                thread.Record.Ids.Add(thread.Id);
            }

            List<IOSSmsRecord> items = new List<IOSSmsRecord>();

            foreach (int id in thread.Record.Ids)
            {
                IList<DBSmsRecord> smsRecords = QueryItems(id);
                foreach (DBSmsRecord item in smsRecords)
                {
                    IOSSmsRecord smsRecord = new IOSSmsRecord();
                    item.Fill(smsRecord);
                    // Overwrites each message's chat_id with the thread's Id. When Ids lists
                    // several groups, all their messages then report one chat.
                    smsRecord.chat_id = thread.Id;
                    items.Add(smsRecord);
                }
            }

            return items;
        }

        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath)
        {
            List<IOSAttachmentRecord> attachments = new List<IOSAttachmentRecord>();
                // Only pieces with a non-null content_id are fetched, ordered by content_id.
                // Finding at least one marks the item as MMS as a side effect, even before the
                // attachments are filled.
                IList<DBSmsPiecesRecord> atts = QueryMMSAttachments(smsItem.Id);
                if (atts != null && atts.Count > 0)
                {
                    smsItem.SmsType = SmsType.Mms;
                    foreach (var att in atts)
                    {
                        IOSAttachmentRecord attachment = new IOSAttachmentRecord();
                        att.Fill(smsItem, attachment, smsRootPath);
                        attachments.Add(attachment);
                    }
                }
            return attachments;
        }

        public IList<string> GetAllAttachmentFileFullNameList()
        {
            return null;
        }

        public int GetMsgCount()
        {
            // Counts every row of the message table, whatever group it belongs to.
            return helper.ExecuteIntScalar(SmsCountQuerySql);
        }

        //query
        #region query group members
        private IList<GroupMemberTable> QueryGroupMembers(int chatId, string address)
        {
            // Matches one group and one exact address string; the result is empty when that
            // address is not a member of the group.
            return helper.ExecuteDataList<GroupMemberTable>(SMSGroupMemberQuerySql,
                new SQLiteParameter("@group_id", chatId),
                new SQLiteParameter("@address", address));
        }
        #endregion

        #region QueryThreads

        private const string SmsCountQuerySql = @"select count(*) from message";

        /// <summary>
        /// Left joins keep groups that have no members or no messages, with null stats. Members are
        /// joined with ';' into number and split back in DBThreadRecord.Fill. The subquery uses a
        /// single max(ROWID) aggregate, so under SQLite's bare-column rule text, subject and date
        /// come from the newest message of each group. Rows are sorted by that date, newest first,
        /// with ties broken by higher id.
        /// </summary>
        private const string SMSThreadsQuerySql = @"select chat.ROWID as id, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, handle.address as number from msg_group as chat left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id left outer join (select msg.group_id as chat_id, count(msg.ROWID) as msgcount, count(case when msg.read == 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id order by date desc, id desc";
        private IList<DBThreadRecord> QueryThreads()
        {
            return helper.ExecuteDataList<DBThreadRecord>(SMSThreadsQuerySql);
        }
        #endregion

        #region QueryItems
        /// <summary>
        /// Both item queries take number from message.address, not from the joined member list. The
        /// thread variant only adds the group filter.
        /// </summary>
        private const string SMSItemsQuerySql = @"select message.ROWID as id, message.subject, message.text, message.date,  message.address as number, message.read as is_read, message.flags from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";
        private const string SMSThreadItemsQuerySql = @"select message.ROWID as id, message.subject, message.text, message.date,  message.address as number, message.read as is_read, message.flags from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id  where message.group_id=@chat_id";

        private IList<DBSmsRecord> QueryItems()
        {
            return helper.ExecuteDataList<DBSmsRecord>(SMSItemsQuerySql);
        }

        private IList<DBSmsRecord> QueryItems(int threadId)
        {
            return helper.ExecuteDataList<DBSmsRecord>(SMSThreadItemsQuerySql,
                new SQLiteParameter("@chat_id", threadId));
        }
        #endregion

        #region QueryMMS Attachment
        /// <summary>
        /// Rows with a null content_id are excluded. Ordering by content_id gives the part order
        /// used when attachments are filled.
        /// </summary>
        private const string SMSMMSAttachmentQuerySql = @"select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";

        private IList<DBSmsPiecesRecord> QueryMMSAttachments(int messageId)
        {
            return helper.ExecuteDataList<DBSmsPiecesRecord>(SMSMMSAttachmentQuerySql,
                new SQLiteParameter("@msg_id", messageId));
        }

        // msg_pieces
        #endregion

        #region table and data converter

        internal class DBThreadRecord
        {
            public DBThreadRecord()
            {

            }

            /// <summary>
            /// Each field name matches a column alias in SMSThreadsQuerySql, so rename both
            /// together.
            /// </summary>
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
            public long date;

            public void Fill(IOSThreadRecord record)
            {
                record.id = id;
                record.msgcount = msgcount;
                record.unreadcount = unread_count;
                // The snippet and the time come from the thread's newest message, as chosen by the
                // query.
                record.snippet = this.text;
                record.time = DateTimeUtils.DateTimeFrom1970(date);
                // A thread counts as read only when none of its messages has read equal to 0.
                record.read = unread_count == 0;
                if (!string.IsNullOrEmpty(number))
                {
                    // For example, "111;222" becomes two numbers. A null or empty value leaves
                    // numbers unchanged.
                    record.numbers = number.Split(';');
                }
            }
        }

        internal class DBSmsRecord
        {
            public DBSmsRecord()
            {

            }

            [Obfuscation]
            public int id;

            [Obfuscation]
            public string subject;

            [Obfuscation]
            public string text;

            [Obfuscation]
            public string number;

            [Obfuscation]
            public long date;

            [Obfuscation]
            public bool is_read;

            [Obfuscation]
            public int flags;

            public void Fill(IOSSmsRecord record)
            {
                record.id = this.id;
                record.subject = this.subject;
                record.text = this.text;
                record.number = this.number;
                // This first value is kept only for flags other than None and Read, which override
                // it below.
                record.read = this.is_read;
                record.time = DateTimeUtils.DateTimeFrom1970(this.date);
                // For example, flags 16387 gives Sent, while 35 gives SentFailed. Any value not
                // listed, such as 5, falls to default and is treated as Sent.
                SMSFlags flg = (SMSFlags)flags;
                switch (flg)
                {
                    case SMSFlags.None:
                        record.sendstate = SmsSendState.Recv;
                        record.read = false;
                        break;

                    case SMSFlags.Read:
                        record.sendstate = SmsSendState.Recv;
                        record.read = true;
                        break;

                    case SMSFlags.Sent:
                    case SMSFlags.SentAsText:
                        record.sendstate = SmsSendState.Sent;
                        break;

                    case SMSFlags.SentError:
                    case SMSFlags.SentError2:
                        record.sendstate = SmsSendState.SentFailed;
                        break;

                    default:
                        record.sendstate = SmsSendState.Sent;
                        break;
                }
                // Always SMS here; GetAttachments switches the item to MMS when it finds pieces.
                record.smstype = SmsType.Sms;
            }
        }

        internal partial class DBSmsPiecesRecord
        {
            public DBSmsPiecesRecord()
            {

            }

            /// <summary>
            /// Field names follow the msg_pieces columns, because the attachment query selects *
            /// from that table.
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
                // A group with more than one number gets type 1; otherwise type is 0.
                this.ROWID = record.id;
                this.type = 0;
                if (record.numbers != null && record.numbers.Length > 1)
                {
                    this.type = 1;
                }
                if (thread.Items.Count > 0)
                {
                    // Takes the Id of the last entry in thread.Items; when there are no items,
                    // newest_message stays 0.
                    this.newest_message = thread.Items[thread.Items.Count - 1].Id;
                }
                this.unread_count = record.unreadcount;
                this.hash = CalcNumbersHash(record.numbers);
            }
            /// <summary>
            /// Uses only the last four characters of each number, concatenated in order. For
            /// example, {"0123456789", "987"} gives "6789987", which is then hashed as UTF-8. Null
            /// or empty input gives 0.
            /// </summary>
            private int CalcNumbersHash(string[] phonenums)
            {
                if (phonenums != null && phonenums.Length > 0)
                {
                    StringBuilder nums = new StringBuilder();
                    foreach (string num in phonenums)
                    {
                        if (num.Length > 4)
                        {
                            nums.Append(num.Substring(num.Length - 4));
                        }
                        else
                        {
                            nums.Append(num);
                        }
                    }
                    return this.CalcHash(Encoding.UTF8.GetBytes(nums.ToString()));
                }
                return 0;
            }

            private int CalcHash(byte[] bt)
            {
                if (bt != null && bt.Length > 0)
                {
                    // The offset and the prime 16777619 are the 32-bit FNV-1a constants: each byte
                    // is XORed in, then the value is multiplied. The arithmetic runs in a long,
                    // but the cast keeps only the low 32 bits, and those depend only on the low 32
                    // bits of each step, so the result equals 32-bit FNV-1a. An empty array
                    // returns 0.
                    long hash = -2128831035L;
                    for (int index = 0; index < bt.Length; index++)
                    {
                        hash = 16777619L * (hash ^ bt[index]);
                    }
                    return (int)hash;
                }
                return 0;
            }

        }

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
            public int message_id = -1;

            public AttachmentTable(Attachment attach)
            {
                IOSAttachmentRecord record = attach.Record;
                this.ROWID = record.id;
                this.attachment_guid = record.guid;
                // Both times are written as seconds from the 2001 epoch, while MessageTable writes
                // its date from the 1970 epoch.
                this.created_date = (long)DateTimeUtils.ToEpoch2001(record.createTime);
                this.start_date = (long)DateTimeUtils.ToEpoch2001(record.modifiedTime);
                this.filename = record.path;
                // The UTI comes from the MIME type when one is set, and otherwise from the file
                // extension. It stays null when neither is available.
                if (!string.IsNullOrEmpty(record.mimeType))
                {
                    this.uti_type = ZALRELIN.Common.MimeTypes.UTIByMimeType(record.mimeType);
                }
                else if (!string.IsNullOrEmpty(record.extension))
                {
                    this.uti_type = ZALRELIN.Common.MimeTypes.UTIByExtension(record.extension);
                }
                this.mime_type = record.mimeType;
                // Every attachment row gets transfer state 5 and message_id -1, whatever the
                // record held.
                this.transfer_state = 5;
                // Incoming means the owning message was received; every other send state counts as
                // outgoing.
                if (attach.SmsItem.SendState == SmsSendState.Recv)
                {
                    this.is_incoming = true;
                }
                else
                {
                    this.is_incoming = false;
                }
                this.message_id = -1;
            }

        }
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
            /// Copies only the message and part ids. preview_part receives part_id, content_type is
            /// set to empty, and version to 1.
            /// </summary>
            public MsgPiecesTable(MsgPiecesTable piece)
            {
                this.message_id = piece.message_id;
                this.part_id = piece.part_id;
                this.preview_part = piece.part_id;
                this.content_type = string.Empty;
                this.version = 1;
            }
            public MsgPiecesTable(Attachment attach)
            {
                IOSAttachmentRecord record = attach.Record;
                this.ROWID = record.id;

                this.message_id = attach.SmsItem.Id;

                this.content_loc = record.fileName;

                this.content_type = attach.MimeType;
                int index = attach.Index;
                // A zero-based index maps to part_id = index and a one-based content_id, for
                // example index 0 gives part 0 and content "1". A negative index leaves part_id 0
                // and content_id null.
                if (index >= 0)
                {
                    this.part_id = index;
                    this.content_id = (index + 1).ToString();
                }
                // Text parts, and parts without a MIME type, get flags 4 and carry their text
                // inline as UTF-8 in data rather than referring to a file.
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

            public MessageTable(SmsItem item)
            {
                IOSSmsRecord record = item.Record;
                ROWID = record.id;
                text = record.text;
                subject = record.subject;
                DeviceInfo dinfo = item.Thread.Owner.Device.DeviceInfo;
                country = dinfo.TwoLetterRegionName;
                group_id = item.Thread.Id; 
                address = record.number;
                // recipients holds a plist-encoded array that contains only this message's
                // address.
                NSArray lst = new NSArray();
                lst.Add(this.address); 
                recipients = lst.ToPlist();
                date = (long)item.Time.ToEpoch1970();
                SMSFlags flg = SMSFlags.None;

                // Sending, SentFailed, Draft and Unknown are all written as SentError (33).
                // Reading the row back through DBSmsRecord.Fill turns them all into SentFailed. A
                // send state not listed here keeps None (0).
                switch (record.sendstate)
                {
                    case SmsSendState.Sending:
                    case SmsSendState.SentFailed:
                    case SmsSendState.Draft:
                    case SmsSendState.Unknown:
                        flg = SMSFlags.SentError;
                        break;
                    case SmsSendState.Recv:
                        if (record.read)
                        {
                            flg = SMSFlags.Read;
                        }
                        else
                        {
                            flg = SMSFlags.None;
                        }
                        break;
                    case SmsSendState.Sent:
                        flg = SMSFlags.Sent;
                        break; 
                }
                this.flags = (int)flg;
                this.version = 0;
                this.UIFlags = 0;
            }
        }
        #endregion

        [SQLiteFunctionAttribute(Name = "read", Arguments = 1, FuncType = FunctionType.Scalar)]
        class read : SQLiteFunction
        {
            public read()
            {
            }
            /// <summary>
            /// Returns the single argument converted to an int. When no argument is given, it
            /// returns 33.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (args.Length < 1)
                {
                    return 33;
                }
                return Convert.ToInt32(args[0]);
            }
        }

        [SQLiteFunctionAttribute(Name = "delete_attachment_path", Arguments = 1, FuncType = FunctionType.Scalar)]
        class delete_attachment_path : SQLiteFunction
        {
            public delete_attachment_path()
            {

            }
            /// <summary>
            /// Returns the argument as a string, or an empty string when none is given.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (args.Length < 1)
                {
                    return string.Empty;
                }
                return Convert.ToString(args[0]);
            }
        }

        [SQLiteFunctionAttribute(Name = "before_delete_attachment_path", Arguments = 2, FuncType = FunctionType.Scalar)]
        class before_delete_attachment_path : SQLiteFunction
        {
            public before_delete_attachment_path()
            {

            }
            /// <summary>
            /// Returns true only when at least two arguments are given, the first converts to a
            /// positive int and the second has non-empty text. A conversion failure is caught and
            /// gives false.
            /// </summary>
            public override object Invoke(object[] args)
            {
                bool result = true;
                if (args.Length < 2)
                {
                    return false;
                }

                try
                {
                    int id = Convert.ToInt32(args[0]);
                    if (string.IsNullOrEmpty(args[1].ToString()) || id <= 0)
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
    

        static readonly string[] DeleteSMSThreadSqls = new string[]
        {
            "delete from msg_group where ROWID=@id",
            "delete from group_member where group_id=@id"
        };

        static readonly string[] DeleteSMSSqls = new string[]
        {
            "delete from message where ROWID=@id",
        };

        static readonly string[] DeleteSMSAttachmentSql = new string[]
        {
            "delete from msg_pieces where ROWID=@id",
        };

        /// <summary>
        /// Empties all four tables: groups, their members, messages and message pieces.
        /// </summary>
        static readonly string[] ClearAllSqls = new string[]
        {
        	"delete from msg_group",
        	"delete from group_member",
            "delete from message",
            "delete from msg_pieces",
        };


        #region query SQL
        private string SMSGroupMemberQuerySql = @"select * from group_member where group_id=@group_id and address=@address";


        #endregion
    }
}
