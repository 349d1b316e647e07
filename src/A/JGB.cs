/*
 * Reads a SQLite message database at a given path and turns its rows into message objects. The
 * constructor opens an EKQ handle on that path, and every query method (LL, WL, QL, Z and the
 * private Get helpers) runs SQL through that one handle until Dispose releases it. WL gathers
 * attachment rows for the participants parsed from a message's bytes and passes them to
 * SplitMessage, which interleaves text and attachments at U+FFFC markers. It then appends any
 * msg_pieces rows and marks the message as MMS. Nested classes mirror table rows, and three
 * SQLiteFunction subclasses define scalar SQL functions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ZALRELIN.Device;
using System.Data.SQLite;

namespace A
{
    /// <summary>
    /// Holds one open database handle for its whole life, so callers should call Dispose when done,
    /// because the finalizer path (BL(false)) does not release it.
    /// </summary>
    internal sealed class JGB : NZB, IDisposable
    {
        //Unique to this database//
        private Version _version = null;
        private string _path = null; //path
        private EKQ _database = null; //sqlite handler
        public enum QGB : int
        {
            I = 0,
            Z = 0,
            DL = 2,
            LL = 3,
            WL = 5,
            QL = 33,
            BL = 35,
            VL = 16387,
        };
        public enum WGB : int
        {
            I = 0,
            Z = 0x3001,
            DL = 0x13001,
            LL = 0x1001,
            WL = 0x11001,
            QL = 0x9005,
            BL = 0xb005,
            VL = 0x8005,
            OL = 0xb00D,
            PL = 0x19005,
            SL = 0x5,
            XL = 0x10005,
        }
        /// <summary>
        /// Used by Z to report the total row count of the message table, SMS and madrid rows alike.
        /// </summary>
        private const string CountMessagesSql = "select count(*) from message";
        //Chats
        private const string ChatsSql = "select chat.ROWID as id, handle.address as room_name, null as properties, null as participants, null as service_name, null as account_id, null as account_login, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, handle.address as number, 0 as is_madrid from msg_group as chat " +
                                                  "left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id " +
                                                  "left outer join (select msg.group_id as chat_id, count(msg.ROWID) as msgcount, count(case when msg.read == 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg where msg.is_madrid=0 group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id " +
                                                  "union " +
                                                  "select chat.ROWID as id, ifnull(chat.room_name, chat.chat_identifier) as room_name, chat.properties as properties, chat.participants as participants, chat.service_name as service_name, chat.account_id as account_id, chat.account_login as account_login, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, null as number, 1 is_madrid from madrid_chat as chat " +
                                                  "left outer join (select ifnull(msg.madrid_roomname,msg.madrid_handle) as chat_id, count(msg.ROWID) as msgcount, count(case when (msg.is_madrid != 0 and msg.madrid_flags = 4097) or (msg.is_madrid == 0 and msg.flags = 0) then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg where msg.is_madrid=1 group by ifnull(msg.madrid_roomname, msg.madrid_handle)) as chat_msg_stat on ifnull(chat.room_name,chat.chat_identifier)=chat_msg_stat.chat_id " +
                                                  "order by date desc, id desc";
        //Messages
        private const string SmsMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,message.address as number, message.read as is_read, message.flags, message.is_madrid from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";
        private const string SmsMessagesByChatSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,message.address as number, message.read as is_read, message.flags, message.is_madrid from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id  where message.is_madrid=0 and message.group_id=@chat_id";
        /// <summary>
        /// For madrid rows the number column falls back to madrid_account when madrid_handle is
        /// null. The same null test sets is_from_me to 1, so outgoing messages report the account
        /// as their number.
        /// </summary>
        private const string MadridMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_date_read as date_read, message.madrid_date_delivered as date_delivered, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,ifnull(message.madrid_handle, message.madrid_account) as number, message.read as is_read, message.madrid_flags as flags, message.is_madrid, case when madrid_handle is null then 1 else 0 end as is_from_me from message ";
        private const string MadridMessagesByChatSql = "select message.ROWID as id, message.subject, message.text, message.date, message.madrid_date_read as date_read, message.madrid_date_delivered as date_delivered, message.madrid_attributedBody as attributedBody,message.madrid_attachmentInfo as attachmentInfo, message.madrid_account as account,message.madrid_service as service,message.madrid_error as error,ifnull(message.madrid_handle, message.madrid_account) as number, message.read as is_read, message.madrid_flags as flags, message.is_madrid, case when madrid_handle is null then 1 else 0 end as is_from_me from message  where message.is_madrid=1 and ifnull(message.madrid_roomname,message.madrid_handle)=@chat_id";
        private const string AttachmentsSql = "select attachment.ROWID as id, attachment.attachment_guid as guid, attachment.filename, attachment.mime_type, attachment.created_date, attachment.start_date, attachment.transfer_state from madrid_attachment as attachment";
        private const string AttachmentsByGuidSql = "select attachment.ROWID as id, attachment.attachment_guid as guid, attachment.filename, attachment.mime_type, attachment.created_date, attachment.start_date, attachment.transfer_state from madrid_attachment as attachment where attachment.attachment_guid=@msg_id";
        /// <summary>
        /// Rows with a null content_id are left out, and the rest come back ordered by content_id.
        /// </summary>
        private const string MessagePiecesSql = "select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";
        private const string GroupMemberSql = "select * from group_member where group_id=@group_id and address=@address";

        /// <summary>
        /// These label tables are built once, when the type is initialized, from GEB.I lookups by
        /// number.
        /// </summary>
        private static readonly string[] _partLabels = {
            GEB.I(40085)
        };

        private static readonly string[] _roleLabels = {
            GEB.I(31438),
            GEB.I(31513)
        };

        private static readonly string[] _errorLabels = {
            GEB.I(31600)
        };

        private static readonly string[] _failureLabels = {
            GEB.I(40164)
        };

        private static readonly string[] _serviceLabels = {
            GEB.I(31671)
        };

        private static readonly string[] _notificationLabels = {
            GEB.I(40255),
            GEB.I(31748),
            GEB.I(31791),
            GEB.I(31840),
            GEB.I(40302),
            GEB.I(31879)
        };

        /// <summary>
        /// Runs once before the first use of JGB and passes the read and delete_attachment_path
        /// function classes to ZKQ.I.
        /// </summary>
        static JGB()
        {
            ZKQ.I(typeof(NGB));
            ZKQ.I(typeof(IGB));
        }

        public JGB(Version version, string path) : base()
        {
            _version = version;
            _path = path; //store our path

            _database = new EKQ(path);
        }

        /// <summary>
        /// Passes false, so finalization leaves the database handle alone.
        /// </summary>
        ~JGB()
        {
            BL(false);
        }

        public void Dispose()
        {
            BL(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the EKQ handle only when disposing is true. With false it does nothing.
        /// </summary>
        public void BL(bool disposing)
        {
            if (disposing && _database != null) _database.Dispose();
        }


        /// <summary>
        /// Checked on each access, so it reflects the file as it is now, not as it was when the
        /// handle was opened.
        /// </summary>
        public bool I
        {
            get { return File.Exists(_path); }
        }

        /// <summary>
        /// Runs the all-messages query and converts each DGB row by letting it fill a fresh XLV.
        /// Output keeps the query's row order, and an empty table gives an empty list.
        /// </summary>
        public IList<XLV> LL()
        {
            List<XLV> cd = new List<XLV>();
            IList<DGB> allMessages = GetAllMessages();

            foreach (DGB message in allMessages)
            {
                XLV cd1 = new XLV();
                message.I(cd1);
                cd.Add(cd1);
            }
            return cd;
        }
        /// <summary>
        /// Produces the output items for one message: the text and attachment items from
        /// SplitMessage come first, then one item per msg_pieces row.
        /// </summary>
        public IList<SLV> WL(VZB message, string path)
        {
            byte[] msgText = message.JU;
            var participants = new WVL(msgText);
            var attachments = new List<IZB>();

            foreach (string number in participants.I)
            {
                var found = GetAttachments(number);

                if (found != null)
                    attachments.AddRange(found);
            }

            // The cast holds because SplitMessage always builds a List<SLV>.
            var cd = (List<SLV>) SplitMessage(message, path, (IList<IZB>) attachments);


            //Attachments
            IList<LGB> pieces = GetMessagePieces(message.NL);
            // Only a non-empty piece list switches the message type to MMS; a null or empty list
            // leaves LJ untouched.
            if (pieces != null)
            {
                if (pieces.Count > 0)
                {
                    message.LJ = LTP.MMS;
                    foreach (LGB piece in pieces)
                    {
                        SLV imsg = new SLV();
                        // Each piece fills its own SLV from the parent message and path, and is
                        // appended after the split items.
                        piece.I(message, imsg, path);
                        cd.Add(imsg);
                    }
                }
            }
            return cd;
        }

        /// <summary>
        /// Lists each distinct group member address and skips empty ones. Any exception during the
        /// query or the read discards partial results and yields an empty list.
        /// </summary>
        public IList<string> QL()
        {
            try
            {
                string sql = "select distinct address from group_member";

                List<string> returnList = new List<string>();

                using (SQLiteDataReader reader = _database.I(sql))
                {
                    while (reader.Read())
                    {
                        string number = reader.GetString(0);
                        if (string.IsNullOrEmpty(number))
                            continue;
                        returnList.Add(number);
                    }
                }
                return returnList;
            }
            catch
            { return new List<string>(); }
            
        }
        private IList<SLV> SplitMessage(VZB message, string path, IList<IZB> attachments)
        {
            var cd = new List<SLV>();
            if (message.DJ != null && attachments != null && attachments.Count > 0)
            {
                var current_message = new StringBuilder();
                var current_fileIndex = 0;
                // foreach reads the string DJ held when the loop began, so reassigning DJ inside
                // the loop does not change which characters are visited.
                foreach (var ch in message.DJ)
                {
                    if (ch == 0xFFFC)
                    {
                        //message break time?
                        if (current_message.Length > 0)
                        {
                            //write out the current buffer
                            var current_msg_text = current_message.ToString();
                            var smsg = new SLV();
                            var im = new IZB(current_msg_text);
                            im.I(message, smsg, path);
                            cd.Add(smsg);
                            // Clearing the buffer after each flush keeps text from before a marker
                            // out of later items.
                            current_message.Remove(0, current_message.Length);
                        }

                        //write out the attachment from the current index then break (or write out the right attachment)

                        if (attachments != null && attachments.Count - 1 >= current_fileIndex)
                        {
                            var attachment = attachments[current_fileIndex];
                            var imsg = new SLV();
                            attachment.I(message, imsg, path);
                            cd.Add(imsg);
                        }

                        // Advances on every marker, even when no attachment is left, so later
                        // markers stay matched to their attachment positions.
                        current_fileIndex++;
                    }
                    else
                        current_message.Append(ch);
                    // After the loop, DJ holds only the text after the last marker, such as
                    // "there" in the example above, or the whole text when no marker occurs.
                    message.DJ = current_message.ToString();
                }
                //write out the rest of the current
                if (attachments != null)
                    if (current_message.Length > 0)
                    {
                        var current_msg_text = current_message.ToString();
                        var smsg = new SLV();
                        var im = new IZB(current_msg_text);
                        im.I(message, smsg, path);
                        cd.Add(smsg);
                    }
            }
            else
            {
                //no attachments for this message write out text here
                if (message.DJ != null)
                {
                    var current_message = new StringBuilder();
                    foreach (var ch in message.DJ)
                    {
                        if (ch != 0xFFFC)
                            current_message.Append(ch);
                    }
                    message.DJ = current_message.ToString();
                }
            }
            return cd;
        }

        public int Z()
        {
            return _database.Z(CountMessagesSql);
        }

        /// <summary>
        /// Binds group_id and address as SQLite parameters rather than splicing them into the SQL
        /// text.
        /// </summary>
        private IList<SGB> GetGroupMembers(int group_id, string address)
        {
            return _database.I<SGB>(GroupMemberSql,
                                new SQLiteParameter(GEB.I(28298), group_id),
                                new SQLiteParameter(GEB.I(28317), address));
        }

        private IList<UZB> GetChats()
        {
            return _database.I<UZB>(GEB.I(32001));
        }

        private IList<DGB> GetSmsMessages(string chat_id)
        {
            return _database.I<DGB>(GEB.I(36027), new SQLiteParameter(GEB.I(31212), chat_id));
        }

        private IList<DGB> GetAllMessages()
        {
            return _database.I<DGB>(GEB.I(37361));
        }

        private IList<DGB> GetMadridMessages(int chat_id)
        {
            return _database.I<DGB>(GEB.I(38405), new SQLiteParameter(GEB.I(31212), chat_id));
        }

        /// <summary>
        /// Although the parameter is named message_id, WL passes participant numbers here.
        /// </summary>
        private IList<IZB> GetAttachments(string message_id)
        {
            return _database.I<IZB>(GEB.I(39561), new SQLiteParameter(GEB.I(31423), message_id));
        }

        private IList<LGB> GetMessagePieces(int attachment_id)
        {
            return _database.I<LGB>(GEB.I(31229), new SQLiteParameter(GEB.I(31423), attachment_id));
        }

        /// <summary>
        /// Row shape for chat listings, whose field names match the column aliases of ChatsSql.
        /// That query unions SMS groups from msg_group, whose members are joined with ';' into
        /// room_name and number, with madrid_chat rows keyed by room_name or else chat_identifier.
        /// In each per-chat subquery, text, subject and date sit beside max(ROWID), so SQLite takes
        /// them from the newest message row. Rows sort by date, then id, both descending.
        /// </summary>
        internal class UZB
        {
            public int id;
            public int msgcount;
            public int unread_count;
            public int lastmsgid;
            public string number;
            public string text;
            public bool is_madrid;
            public long date;
            public string room_name;
            public byte[] participants;
            public byte[] properties;
            public string account_id;
            public string account_login;
        }

        /// <summary>
        /// Row shape for message queries; its field names follow the column aliases in the message
        /// SQL, such as is_read and is_madrid.
        /// </summary>
        internal class DGB
        {
            public int id;
            public string subject;
            public string text;
            public string number;
            public string account;
            public string service;
            public long date;
            public long date_read;
            public long date_delevered;
            public bool is_read;
            public bool is_madrid;
            public int error;
            public int flags;
            public byte[] attachmentInfo;
            public byte[] attributedBody;
        }

        /// <summary>
        /// Row shape for msg_pieces rows as read in WL.
        /// </summary>
        internal class LGB
        {
            public int id;
            public byte[] data;
            public int part_id;
            public int preview_part;
            public int height;
            public int version;
            public int flags;
            public string content_type;
            public int content_id;
            public string content_loc;
            public byte[] headers;
        }


        [XmlRoot("msg_group")]
        internal class VGB
        {
            public int ROWID;
            public int type;
            public int newest_message;
            public int unread_count;
            public int hash;

            /// <summary>
            /// Builds a key from the last four characters of each number, or the whole number when
            /// it has four or fewer. For example, {"5551234567", "12"} gives "456712", whose UTF-8
            /// bytes go to Hash. A null array, or one for which EEB.I(numbers) is not positive,
            /// gives 0.
            /// </summary>
            private int HashAddresses(string[] numbers)
            {
                if (numbers != null && EEB.I(numbers) > 0)
                {
                    var address = new StringBuilder();
                    foreach (var number in numbers)
                    {
                        if (number.Length > 4)
                            address.Append(number.Substring(number.Length - 4));
                        else
                            address.Append(number);
                    }
                    return Hash(Encoding.UTF8.GetBytes(address.ToString()));
                }
                return 0;
            }

            /// <summary>
            /// Computes 32-bit FNV-1a, where -2128831035 is the offset basis 2166136261 read as a
            /// signed 32-bit value and 16777619 is the FNV prime. The loop runs in long and wraps
            /// unchecked, but the low 32 bits of each step depend only on the low 32 bits before
            /// it, so the final int cast matches a pure 32-bit loop. Null data, or a non-positive
            /// NCB.I(data), returns 0.
            /// </summary>
            private int Hash(byte[] data)
            {
                if (data != null && NCB.I(data) > 0)
                {
                    long num = 0L;
                    long num2 = -2128831035L;
                    int num3 = 0;
                    while (num3 < NCB.I(data))
                    {
                        num = 16777619L * (num2 ^ data[num3]);
                        num2 = num;
                        num3++;
                    }
                    return (int) num2;
                }
                return 0;
            }
        }


        [XmlRoot("msg_pieces")]
        internal class PGB
        {
            public int ROWID;
            public int message_id;
            public byte[] data;
            public int part_id;
            public int preview_part;
            public string content_type;
            public int height;
            public int version;
            public int flags;
            public string content_id;
            public string content_loc;
            public byte[] headers;

            /// <summary>
            /// Starts a new piece for the same message and part as dd, with an empty content type
            /// and version 1. Data, content id, location and headers are not copied.
            /// </summary>
            public PGB(PGB dd)
            {
                message_id = dd.message_id;
                part_id = dd.part_id;
                preview_part = dd.part_id;
                content_type = string.Empty;
                version = 1;
            }

            /// <summary>
            /// Fills a piece from an OZB: QT supplies the row id, file name and text, and ZL
            /// supplies the content type.
            /// </summary>
            public PGB(OZB msgPriv)
            {
                SLV imsg = msgPriv.QT;
                ROWID = imsg.id;
                message_id = msgPriv.JU.NL;
                content_loc = imsg.fileName;
                content_type = msgPriv.ZL;
                int num = msgPriv.JU;
                // A negative value leaves part_id at 0 and content_id null. Otherwise content_id
                // is one past the part, so part 0 gives "1".
                if (num >= 0)
                {
                    part_id = num;
                    content_id = (num + 1).ToString();
                }
                // Pieces with no content type, or with location media, get flags 4 and carry the
                // SLV text as UTF-8 data when there is any.
                if (string.IsNullOrEmpty(msgPriv.ZL) || msgPriv.LW == MediaType.Location)
                {
                    flags = 4;
                    if (!string.IsNullOrEmpty(imsg.text))
                    {
                        data = Encoding.UTF8.GetBytes(imsg.text);
                    }
                }
                version = 1;
                preview_part = -1;
            }
        }


        /// <summary>
        /// Mirror of a group_member row, matching the columns that the select * in GroupMemberSql
        /// returns.
        /// </summary>
        [XmlRoot("group_member")]
        internal class SGB
        {
            public int ROWID;
            public int group_id;
            public string address;
            public string country;
        }

        //sqlite function
        [SQLiteFunction(Name = "read", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class NGB : SQLiteFunction
        {
            /// <summary>
            /// The SQL function read(x) returns x converted to int. The 33 branch only covers an
            /// argument array shorter than the declared single argument.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (args.Length < 1) { return 33; }
                return Convert.ToInt32(args[0]);
            }
        }

        [SQLiteFunction(Name = "delete_attachment_path", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class IGB : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                // The SQL function delete_attachment_path(x) returns x converted to a string, or
                // an empty string when no argument arrives.
                if (args.Length < 1) { return string.Empty; }
                return Convert.ToString(args[0]);
            }
        }

        [SQLiteFunction(Name = "before_delete_attachment_path", Arguments = 2, FuncType = FunctionType.Scalar)]
        private class MGB : SQLiteFunction
        {
            /// <summary>
            /// Returns true only when the first argument converts to a positive int and the second
            /// has non-empty text. Fewer than two arguments, a failed conversion, or a null second
            /// argument (its ToString throws and is caught) all give false.
            /// </summary>
            public override object Invoke(object[] args)
            {
                bool removeRow = true;
                if (args.Length < 2)
                {
                    return false;
                }
                try
                {
                    var transfer_state = Convert.ToInt32(args[0]);
                    if (string.IsNullOrEmpty(args[1].ToString()) || transfer_state <= 0)
                    {
                        removeRow = false;
                    }
                }
                catch
                {
                    removeRow = false;
                }
                return removeRow;
            }
        }
        


        /// <summary>
        /// Mirror of a madrid_chat row, with participants and properties kept as raw bytes.
        /// </summary>
        [XmlRoot("madrid_chat")]
        internal class BGB
        {
            public int ROWID;
            public int style;
            public int state;
            public string account_id;
            public byte[] properties;
            public string chat_identifier;
            public string service_name;
            public string guid;
            public string room_name;
            public string account_login;
            public byte[] participants;
        }

        /// <summary>
        /// Mirror of a madrid_attachment row; AttachmentsSql reads a subset of these columns,
        /// renaming some of them.
        /// </summary>
        [XmlRoot("madrid_attachment")]
        internal class OGB
        {
            public int ROWID;
            public string attachment_guid;
            public long created_date;
            public long start_date;
            public string filename;
            public string uti_type;
            public string mime_type;
            public int transfer_state;
            public bool is_incoming;
            public int message_id;
        }


        /// <summary>
        /// Mirror of a message row, covering both the SMS columns and the madrid_ prefixed columns
        /// that the queries above read.
        /// </summary>
        [XmlRoot("madrid_chat")]
        internal class XGB
        {
            public int ROWID;
            public string address;
            public long date;
            public string text;
            public int flags;
            public int replace;
            public string svc_center;
            public int group_id;
            public int association_id;
            public int height;
            public int UIFlags;
            public int version;
            public string subject;
            public string country;
            public byte[] headers;
            public byte[] recipients;
            public bool read;
            public byte[] madrid_attributedBody;
            public string madrid_handle;
            public int madrid_version;
            public string madrid_guid;
            public int madrid_type;
            public string madrid_roomname;
            public string madrid_service;
            public string madrid_account;
            public string madrid_account_guid;
            public int madrid_flags;
            public byte[] madrid_attachmentInfo;
            public string madrid_url;
            public int madrid_error;
            public bool is_madrid;
            public long madrid_date_read;
            public long madrid_date_delivered;
        }
    }
}
