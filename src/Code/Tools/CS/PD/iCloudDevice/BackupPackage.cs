/*
 * Reads messages and attachments from the SMS SQLite database of an iOS backup and builds them
 * into chat, message and part nodes. VYB.I(Version, string) picks a reader class by the iOS major
 * version; the LYB reader, used for major 6 and later, sends every query through one EKQ
 * connection that it opens in its constructor and holds until disposal. The sync tasks WYB, QYB
 * and BYB each clear their target list and open a reader in a using block. If the database file
 * exists they fill the list with nodes, and they set its SyncState to Completed or Failed. Message
 * text is split into parts at U+FFFC markers, and each marker is paired with the attachment row at
 * the same position. VYB also maps device paths to backup file names and adds or removes country
 * dial prefixes, while OYB and PYB hold storage-space figures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace A
{
    /// <summary>
    /// Reader over one SMS database file at a fixed path. It switches queries by iosVersion.Major
    /// and turns rows into XLV items and SLV parts for the sync tasks.
    /// </summary>
    internal sealed class LYB : NZB, System.IDisposable
    {
        /// <summary>
        /// Major is compared against 7 in WL and against 8 in Z and GetChatMessages to choose which
        /// query or attachment shape to use.
        /// </summary>
        private System.Version iosVersion;

        /// <summary>
        /// Used both to open the EKQ connection and, through I, to test whether the file exists.
        /// </summary>
        private string databasePath;

        /// <summary>
        /// Created in the constructor and disposed through BL; every query in this class runs
        /// through this one instance.
        /// </summary>
        private EKQ database;

        /// <summary>
        /// The static constructor fills the four batch arrays with three, four, two and seven
        /// strings, in that order.
        /// </summary>
        private static readonly string[] sqlBatch1;

        private static readonly string[] sqlBatch2;

        private static readonly string[] sqlBatch3;

        private static readonly string[] sqlBatch4;

        private const string CountMessagesSql = "select count(*) from message";

        private const string CountTextMessagesSql = "select count(*) from message where message.item_type = 0";

        private const string SelectHandleSql = "select * from handle where id=@id and service=@service";

        /// <summary>
        /// Returns one row per chat. Participant handles are joined with ';' into number and
        /// numberex, and unread_count counts messages with both is_read and is_from_me equal to 0.
        /// Because the inner subquery has a single max() aggregate, SQLite takes the bare text,
        /// subject and date columns from the row with the highest message ROWID. Rows are ordered
        /// newest first by that date, with ROWID breaking ties.
        /// </summary>
        private const string SelectChatsSql = "select chat.ROWID as id, chat.properties, chat.service_name, ifnull(chat.room_name, chat.chat_identifier) as room_name, chat.properties, chat.account_id, chat.account_login, chat_msg_stat.msgcount, chat_msg_stat.unread_count,chat_msg_stat.lastmsgid, chat_msg_stat.text, chat_msg_stat.subject, chat_msg_stat.date, handle.number, handle.numberex  from chat left outer join (select chat_handle_join.chat_id as chat_id, group_concat(handle.id, ';') as number, group_concat(handle.uncanonicalized_id,';') as numberex from chat_handle_join left outer join handle on chat_handle_join.handle_id=handle.ROWID group by chat_handle_join.chat_id) handle on chat.ROWID=handle.chat_id left outer join (select chat_message_join.chat_id, count(msg.ROWID) as msgcount, count(case when msg.is_read = 0 and msg.is_from_me = 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.[subject] as subject, msg.date as date from chat_message_join left outer join message msg on msg.ROWID = chat_message_join.message_id group by chat_message_join.chat_id) chat_msg_stat on chat.ROWID = chat_msg_stat.chat_id order by chat_msg_stat.date desc, chat.ROWID desc";

        /// <summary>
        /// Left joins keep messages that have no handle, leaving number and numberex NULL. A
        /// message linked to several chats appears once per join row.
        /// </summary>
        private const string SelectMessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id";

        private const string SelectChatMessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where chat_message_join.chat_id=@chat_id";

        /// <summary>
        /// Same columns as the chat message query, further limited to rows with item_type 0.
        /// </summary>
        private const string SelectChatTextMessagesSql = "select message.ROWID as id, message.guid, message.text, message.date, message.attributedBody,message.subject,message.account,message.service,message.error,message.is_delivered,message.is_finished, message.is_from_me, message.is_sent,message.is_read,handle.id as number, handle.uncanonicalized_id as numberex from message left outer join handle on message.handle_id=handle.ROWID left outer join chat_message_join on message.ROWID=chat_message_join.message_id where message.item_type=0 and chat_message_join.chat_id=@chat_id";

        private const string SelectAttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";

        private const string SelectMessageAttachmentsSql = "select attachment.ROWID as id, attachment.filename, attachment.transfer_name as name, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.total_bytes, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";

        /// <summary>
        /// Legacy attachment shape: it lacks the transfer_name alias and total_bytes that the newer
        /// attachment queries select.
        /// </summary>
        private const string SelectAttachmentsLegacySql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id";

        private const string SelectMessageAttachmentsLegacySql = "select attachment.ROWID as id, attachment.filename, attachment.mime_type, attachment.guid, attachment.created_date, attachment.start_date, attachment.transfer_state from attachment left outer join message_attachment_join on attachment.ROWID = message_attachment_join.attachment_id where message_attachment_join.message_id=@msg_id";

        /// <summary>
        /// Runs once, before the first LYB is created. It fills the batch arrays and then passes
        /// the three nested SQLiteFunction subclasses to ZKQ.I.
        /// </summary>
        static LYB()
        {
            string[] batch1 = HKB.I(3);
            batch1[0] = GEB.I(47705);
            batch1[1] = GEB.I(47772);
            batch1[2] = GEB.I(47867);
            sqlBatch1 = batch1;
            string[] batch2 = HKB.I(4);
            batch2[0] = GEB.I(31600);
            batch2[1] = GEB.I(47960);
            batch2[2] = GEB.I(48061);
            batch2[3] = GEB.I(48283);
            sqlBatch2 = batch2;
            string[] batch3 = HKB.I(2);
            batch3[0] = GEB.I(48396);
            batch3[1] = GEB.I(48473);
            sqlBatch3 = batch3;
            string[] batch4 = HKB.I(7);
            batch4[0] = GEB.I(48592);
            batch4[1] = GEB.I(48625);
            batch4[2] = GEB.I(48684);
            batch4[3] = GEB.I(48741);
            batch4[4] = GEB.I(31840);
            batch4[5] = GEB.I(48778);
            batch4[6] = GEB.I(48823);
            sqlBatch4 = batch4;
            ZKQ.I(typeof(LYB.CGB));
            ZKQ.I(typeof(LYB.UGB));
            ZKQ.I(typeof(LYB.DYB));
        }

        public LYB(System.Version version, string path)
        {
            iosVersion = version;
            databasePath = path;
            database = new EKQ(databasePath);
        }

        /// <summary>
        /// Reached only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~LYB()
        {
            BL(false);
        }

        /// <summary>
        /// SuppressFinalize stops the finalizer from calling BL a second time after an explicit
        /// dispose.
        /// </summary>
        public void Dispose()
        {
            BL(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both Dispose and the finalizer end here, and both dispose the EKQ connection; the
        /// disposing flag does not change what happens.
        /// </summary>
        public void BL(bool disposing)
        {
            database.Dispose();
        }

        /// <summary>
        /// WYB, QYB and BYB use this to choose between loading data and setting their list to
        /// Failed.
        /// </summary>
        public bool I
        {
            get
            {
                return System.IO.File.Exists(databasePath);
            }
        }

        public System.Collections.Generic.IList<XLV> LL()
        {
            System.Collections.Generic.List<XLV> result = new System.Collections.Generic.List<XLV>();
            System.Collections.Generic.IList<LYB.MessageRow> messages = GetMessages();
            foreach (LYB.MessageRow message in messages)
            {
                XLV item = new XLV();
                message.I(item);
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// message.NL is bound as the message id. For example, version 6.1 uses the legacy
        /// attachment query and 7.0 uses the newer one. SplitParts then pairs the rows with markers
        /// in the text.
        /// </summary>
        public System.Collections.Generic.IList<SLV> WL(VZB message, string rootPath)
        {
            System.Collections.Generic.IList<IZB> attachments;
            if (iosVersion.Major >= 7)
            {
                attachments = GetAttachments(message.NL);
            }
            else
            {
                attachments = GetLegacyAttachments(message.NL);
            }
            return SplitParts(message, rootPath, attachments);
        }

        /// <summary>
        /// Collects the first column of every row, skipping null or empty strings. Any exception
        /// while querying or reading discards the partial list and returns HUB.I instead.
        /// </summary>
        public System.Collections.Generic.IList<string> QL()
        {
            try
            {
                string sql = GEB.I(40579);
                System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
                using (System.Data.SQLite.SQLiteDataReader reader = database.I(sql, ZKB.I(0)))
                {
                    while (reader.Read())
                    {
                        string value = reader.GetString(0);
                        if (string.IsNullOrEmpty(value))
                        {
                            continue;
                        }
                        values.Add(value);
                    }
                }
                return values;
            }
            catch
            {
                return HUB.I;
            }
        }

        private System.Collections.Generic.IList<SLV> SplitParts(VZB message, string rootPath, System.Collections.Generic.IList<IZB> attachments)
        {
            System.Collections.Generic.List<SLV> parts = new System.Collections.Generic.List<SLV>();
            // Splitting happens only when there is text and at least one attachment; otherwise the
            // else branch just removes markers.
            if (message.DJ != null && attachments != null && attachments.Count > 0)
            {
                int attachmentIndex = 0;
                System.Text.StringBuilder text = new System.Text.StringBuilder();
                char current;
                string body = message.DJ;
                int position = 0;
                while (position < body.Length)
                {
                    current = body[position];
                    if (current == '\ufffc')
                    {
                        if (text.Length > 0)
                        {
                            string segment = text.ToString();
                            SLV textPart = new SLV();
                            IZB textSource = new IZB(segment);
                            textSource.I(message, textPart, rootPath);
                            parts.Add(textPart);
                            // The buffer is cleared so the next segment starts empty. Whatever is
                            // left in it at the end becomes the trailing part and the new DJ.
                            text.Remove(0, text.Length);
                        }
                        if (attachments != null)
                        {
                            // When there are more markers than attachment rows, an extra marker
                            // adds no part but still moves the index forward. Later markers stay
                            // unpaired.
                            if (attachments.Count - 1 >= attachmentIndex)
                            {
                                IZB attachment = attachments[attachmentIndex];
                                SLV attachmentPart = new SLV();
                                attachment.I(message, attachmentPart, rootPath);
                                parts.Add(attachmentPart);
                            }
                        }
                        attachmentIndex++;
                    }
                    else
                    {
                        text.Append(current);
                    }
                    position++;
                }
                // Text after the last marker becomes a final part only if it is non-empty, so a
                // body ending in a marker adds nothing here.
                if (attachments != null)
                {
                    if (attachments.Count > 0)
                    {
                        if (text.Length > 0)
                        {
                            string lastSegment = text.ToString();
                            SLV lastPart = new SLV();
                            IZB lastSource = new IZB(lastSegment);
                            lastSource.I(message, lastPart, rootPath);
                            parts.Add(lastPart);
                        }
                    }
                }
                // DJ is replaced by the text after the last marker, or "" when the body ends with
                // a marker.
                message.DJ = text.ToString();
            }
            else if (message.DJ != null)
            {
                System.Text.StringBuilder cleaned = new System.Text.StringBuilder();
                char character;
                string original = message.DJ;
                int index = 0;
                while (index < original.Length)
                {
                    character = original[index];
                    if (character != '\ufffc')
                    {
                        cleaned.Append(character);
                    }
                    index++;
                }
                message.DJ = cleaned.ToString();
            }
            return parts;
        }

        /// <summary>
        /// The query string changes when the major version is 8 or higher. WYB uses the result as
        /// the denominator of its progress percentage.
        /// </summary>
        public int Z()
        {
            string sql = GEB.I(28095);
            if (iosVersion.Major >= 8)
            {
                sql = GEB.I(40642);
            }
            return database.Z(sql, ZKB.I(0));
        }

        /// <summary>
        /// Binds id and service as two named parameters and maps each result row into a HandleRow.
        /// </summary>
        private System.Collections.Generic.IList<LYB.HandleRow> FindHandles(string id, string service)
        {
            EKQ db = database;
            string sql = GEB.I(40755);
            System.Data.SQLite.SQLiteParameter[] parameters = ZKB.I(2);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(GEB.I(23754), id);
            parameters[1] = new System.Data.SQLite.SQLiteParameter(GEB.I(40864), service);
            return db.I<LYB.HandleRow>(sql, parameters);
        }

        /// <summary>
        /// Binds key as the single parameter and returns the single object that db.I yields for the
        /// query.
        /// </summary>
        private object LookupValue(string key)
        {
            EKQ db = database;
            string sql = GEB.I(40881);
            System.Data.SQLite.SQLiteParameter[] parameters = ZKB.I(1);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(GEB.I(40960), key);
            return db.I(sql, parameters);
        }

        private System.Collections.Generic.IList<LYB.ChatRow> GetChats()
        {
            return database.I<LYB.ChatRow>(GEB.I(40971));
        }

        private System.Collections.Generic.IList<LYB.MessageRow> GetMessages()
        {
            return database.I<LYB.MessageRow>(GEB.I(43309));
        }

        /// <summary>
        /// Major 8 and later switch to a second query string; chatId is bound as the one parameter
        /// in either case.
        /// </summary>
        private System.Collections.Generic.IList<LYB.MessageRow> GetChatMessages(int chatId)
        {
            string sql = GEB.I(44225);
            if (iosVersion.Major >= 8)
            {
                sql = GEB.I(45223);
            }
            EKQ db = database;
            string query = sql;
            System.Data.SQLite.SQLiteParameter[] parameters = ZKB.I(1);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(GEB.I(31212), chatId);
            return db.I<LYB.MessageRow>(query, parameters);
        }

        /// <summary>
        /// Result rows are mapped straight into IZB objects, which SplitParts later turns into
        /// attachment parts.
        /// </summary>
        private System.Collections.Generic.IList<IZB> GetAttachments(int messageId)
        {
            EKQ db = database;
            string sql = GEB.I(46269);
            System.Data.SQLite.SQLiteParameter[] parameters = ZKB.I(1);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(GEB.I(31423), messageId);
            return db.I<IZB>(sql, parameters);
        }

        /// <summary>
        /// Uses the same parameter name string as GetAttachments and differs only in the query; WL
        /// calls this for major versions below 7.
        /// </summary>
        private System.Collections.Generic.IList<IZB> GetLegacyAttachments(int messageId)
        {
            EKQ db = database;
            string sql = GEB.I(47045);
            System.Data.SQLite.SQLiteParameter[] parameters = ZKB.I(1);
            parameters[0] = new System.Data.SQLite.SQLiteParameter(GEB.I(31423), messageId);
            return db.I<IZB>(sql, parameters);
        }

        /// <summary>
        /// The object from database.I() is unboxed straight to int, so it must be a boxed Int32 or
        /// the cast throws.
        /// </summary>
        private int ReadCount()
        {
            return (int)database.I();
        }

        /// <summary>
        /// Field names follow the column aliases of SelectChatsSql, such as msgcount, unread_count,
        /// lastmsgid, number and numberex.
        /// </summary>
        internal class ChatRow
        {
            public int id;

            public string room_name;

            public string service_name;

            public int msgcount;

            public int unread_count;

            public int lastmsgid;

            public byte[] properties;

            public string number;

            public string numberex;

            public string text;

            public string subject;

            public long date;

            public string account_id;

            public string account_login;

            public string group_id;

            public ChatRow()
            {
            }
        }

        /// <summary>
        /// Holds one message row; the names follow columns of the message queries such as guid,
        /// attributedBody, is_from_me and is_read.
        /// </summary>
        internal class MessageRow
        {
            public int id;

            public string guid;

            public string subject;

            public string text;

            public string number;

            public string account;

            public string service;

            public long date;

            public bool is_read;

            public int error;

            public int flags;

            public bool is_from_me;

            public bool is_sent;

            public byte[] attributedBody;

            public byte[] attachmentInfo;

            public MessageRow()
            {
            }
        }

        /// <summary>
        /// Holds one handle row; id, service and uncanonicalized_id are the columns that the handle
        /// lookups and joins refer to.
        /// </summary>
        internal class HandleRow
        {
            public int ROWID;

            public string id;

            public string country;

            public string service;

            public string uncanonicalized_id;

            public HandleRow()
            {
            }
        }

        /// <summary>
        /// Links a chat to a message, with fields named after the chat_message_join columns used in
        /// the joins above.
        /// </summary>
        internal class ChatMessageJoinRow
        {
            public int chat_id;

            public int message_id;

            public ChatMessageJoinRow()
            {
            }
        }

        /// <summary>
        /// Links a chat to a handle, with fields named after the chat_handle_join columns used by
        /// the chat query.
        /// </summary>
        internal class ChatHandleJoinRow
        {
            public int chat_id;

            public int handle_id;

            public ChatHandleJoinRow()
            {
            }
        }

        /// <summary>
        /// Pairs a message with an attachment, with fields named after the message_attachment_join
        /// columns.
        /// </summary>
        public class FGB
        {
            public int message_id;

            public int attachment_id;

            public FGB()
            {
            }
        }

        /// <summary>
        /// SQL scalar function "read" taking one argument. It returns 33 when TUB.I(args) is below
        /// 1, otherwise the argument converted to int. A SQL NULL arrives as DBNull, and
        /// Convert.ToInt32 throws on it.
        /// </summary>
        [System.Data.SQLite.SQLiteFunctionAttribute(Arguments = 1, Name = "read", FuncType = System.Data.SQLite.FunctionType.Scalar)]
        public class CGB : System.Data.SQLite.SQLiteFunction
        {
            public CGB()
            {
            }

            public override object Invoke(object[] args)
            {
                if ((int)TUB.I(args) < 1)
                {
                    return 33;
                }
                return System.Convert.ToInt32(args[0]);
            }
        }

        /// <summary>
        /// SQL scalar function "delete_attachment_path" taking one argument. It returns the
        /// argument converted to a string, or string.Empty when TUB.I(args) is below 1;
        /// Convert.ToString turns DBNull into "".
        /// </summary>
        [System.Data.SQLite.SQLiteFunctionAttribute(Arguments = 1, Name = "delete_attachment_path", FuncType = System.Data.SQLite.FunctionType.Scalar)]
        public class UGB : System.Data.SQLite.SQLiteFunction
        {
            public UGB()
            {
            }

            public override object Invoke(object[] args)
            {
                if ((int)TUB.I(args) < 1)
                {
                    return string.Empty;
                }
                return System.Convert.ToString(args[0]);
            }
        }

        /// <summary>
        /// SQL scalar function "before_delete_attachment_path" taking two arguments. It returns
        /// true only when the first argument converts to an int above 0 and the second argument's
        /// text is non-empty. For example, (5, "x") gives true, while (0, "x") or a first argument
        /// that cannot be converted gives false. Any exception from the conversion is caught and
        /// also gives false.
        /// </summary>
        [System.Data.SQLite.SQLiteFunctionAttribute(Arguments = 2, Name = "before_delete_attachment_path", FuncType = System.Data.SQLite.FunctionType.Scalar)]
        public class DYB : System.Data.SQLite.SQLiteFunction
        {
            public DYB()
            {
            }

            public override object Invoke(object[] args)
            {
                bool result = true;
                if ((int)TUB.I(args) < 2)
                {
                    return false;
                }
                try
                {
                    int id = System.Convert.ToInt32(args[0]);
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

        /// <summary>
        /// Holds one attachment row; the names match attachment columns read by the attachment
        /// queries, including transfer_name and total_bytes.
        /// </summary>
        internal class AttachmentRow
        {
            public int ROWID;

            public string guid;

            public long created_date;

            public long start_date;

            public string filename;

            public string uti;

            public string mime_type;

            public int transfer_state;

            public int is_outgoing;

            public byte[] user_info;

            public string transfer_name;

            public long total_bytes;
        }

        /// <summary>
        /// Covers the full message row, with flag columns such as is_read and is_from_me kept as
        /// int rather than bool.
        /// </summary>
        internal class MessageRecord
        {
            public int ROWID;

            public string guid;

            public string text;

            public int replace;

            public string service_center;

            public int handle_id;

            public string subject;

            public string country;

            public byte[] attributedBody;

            public int version;

            public int type;

            public string service;

            public string account;

            public string account_guid;

            public int error;

            public long date;

            public long date_read;

            public long date_delivered;

            public int is_delivered;

            public int is_finished;

            public int is_emote;

            public int is_from_me;

            public int is_empty;

            public int is_delayed;

            public int is_auto_reply;

            public int is_prepared;

            public int is_read;

            public int is_system_message;

            public int is_sent;

            public int has_dd_results;

            public int is_service_message;

            public int is_forward;

            public int was_downgraded;

            public int is_archive;

            public int cache_has_attachments;

            public string cache_roomnames;

            public int was_data_detected;

            public int was_deduplicated;

            public int is_audio_message;

            public int is_played;

            public int date_played;

            public int item_type;

            public int other_handle;

            public string group_title;

            public int group_action_type;

            public int share_status;

            public int share_direction;

            public int is_expirable;

            public int expire_state;

            public int message_action_type;

            public int message_source;
        }

        /// <summary>
        /// XmlRoot sets "chat" as the root element name when XmlSerializer writes an instance.
        /// </summary>
        [System.Xml.Serialization.XmlRoot("chat")]
        internal class ChatRecord
        {
            public int ROWID;

            public string guid;

            public int style;

            public int state;

            public string account_id;

            public byte[] properties;

            public string chat_identifier;

            public string service_name;

            public string room_name;

            public string account_login;

            public int is_archived;

            public string last_addressed_handle;

            public string display_name;

            public string group_id;
        }
    }

    /// <summary>
    /// Full conversation sync. It rebuilds every chat with its messages and their parts and reports
    /// progress as messages are added.
    /// </summary>
    internal sealed class WYB : YMN
    {
        private WZB conversations;

        private bool refresh;

        public WYB(WZB list, bool refreshAll, ZALRELIN.Device.SyncCompletedHandler callback, object userState) : base(callback, userState)
        {
            conversations = list;
            refresh = refreshAll;
            list.SyncState = EIN.Syncing;
        }

        /// <summary>
        /// Runs the load and returns true only when the database file existed and the base step
        /// also succeeded.
        /// </summary>
        protected override bool I(object state)
        {
            bool result = false;
            base.YV = 3;
            // The list is emptied first, so the loop below fills it from scratch rather than
            // adding to old nodes.
            conversations.ListClear();
            YJB device = conversations.JU.JU;
            base.CV();
            RRB storage = device.BW;
            bool registered = storage.JU((YMN)this);
            // device.ZW is passed as the version and device.ZW.JL as the path. The using block
            // disposes the reader, and with it the EKQ connection, even if a query throws.
            using (NZB database = VYB.I(device.ZW, device.ZW.JL))
            {
                if (database.I)
                {
                    // The total message count is read once before the loop and used only to scale
                    // the progress value.
                    int total = database.Z();
                    System.Collections.Generic.IList<NLV> chats = database.DL();
                    int done = 0;
                    foreach (NLV chat in chats)
                    {
                        SZB chatNode = new SZB(conversations.JU, chat);
                        System.Collections.Generic.IList<XLV> messages = database.LL(chatNode);
                        int count = messages.Count;
                        foreach (XLV message in messages)
                        {
                            int contactId = 0;
                            // The contact is looked up by the message's DL value; contactId stays
                            // 0 when no contact matches.
                            RRP contact = storage.EJ.JU(((HTP)message).DL);
                            if ((object)contact != null)
                            {
                                contactId = ((XJP)contact).NL;
                            }
                            VZB messageNode = new VZB(chatNode, message);
                            messageNode.BJ = contactId;
                            // device.ZW.Z is passed as the root path. With an LYB reader, this
                            // call also rewrites messageNode.DJ the way SplitParts does.
                            System.Collections.Generic.IList<SLV> parts = database.WL(messageNode, device.ZW.Z);
                            foreach (SLV part in parts)
                            {
                                OZB partNode = new OZB(messageNode, part);
                                messageNode.XG.ListAdd(partNode);
                                partNode.DH();
                            }
                            chatNode.IG.ListAdd(messageNode);
                            messageNode.DH();
                            // The message's part list is marked Completed only after all of its
                            // parts have been attached.
                            messageNode.XG.SyncState = EIN.Completed;
                        }
                        conversations.ListAdd(chatNode);
                        chatNode.DH();
                        // The chat's message list is marked Completed after every message in it
                        // has been added.
                        chatNode.IG.SyncState = EIN.Completed;
                        done += count;
                        // done is widened to long before multiplying by 100 so large counts do not
                        // overflow int. For example, with total 250 and done 100 the value is 40;
                        // a total of 0 reports 100.
                        base.YV(total > 0 ? (int)(done * 100L / total) : 100);
                    }
                    // The whole conversation list becomes Completed only after every chat has been
                    // processed.
                    conversations.SyncState = EIN.Completed;
                    result = true;
                }
                else
                {
                    conversations.SyncState = EIN.Failed;
                }
            }
            // The && short-circuits, so base.I(state) runs only after a successful load.
            return result && base.I(state);
        }
    }

    /// <summary>
    /// Message sync for one list. It fills the list with messages and their parts, with no per-chat
    /// progress steps.
    /// </summary>
    internal sealed class QYB : YMN
    {
        private BZB messageList;

        private bool refresh;

        public QYB(BZB list, bool refreshAll, ZALRELIN.Device.SyncCompletedHandler callback, object userState) : base(callback, userState)
        {
            messageList = list;
            refresh = refreshAll;
            list.SyncState = EIN.Syncing;
        }

        protected override bool I(object state)
        {
            bool result = false;
            base.YV = 2;
            messageList.ListClear();
            YJB device = messageList.JU.JU.JU;
            SZB chatNode = messageList.JU;
            RRB storage = device.BW;
            bool registered = storage.JU((YMN)this);
            using (NZB database = VYB.I(device.ZW, device.ZW.JL))
            {
                if (database.I)
                {
                    System.Collections.Generic.IList<XLV> messages;
                    // When messageList.JU is true every message in the database is loaded;
                    // otherwise only the messages of chatNode are loaded.
                    if (messageList.JU)
                    {
                        messages = database.LL();
                    }
                    else
                    {
                        messages = database.LL(chatNode);
                    }
                    foreach (XLV message in messages)
                    {
                        int contactId = 0;
                        // Contact resolution matches WYB: the message's DL is looked up, and 0 is
                        // kept when nothing matches.
                        RRP contact = storage.EJ.JU(((HTP)message).DL);
                        if ((object)contact != null)
                        {
                            contactId = ((XJP)contact).NL;
                        }
                        VZB messageNode = new VZB(chatNode, message);
                        messageNode.BJ = contactId;
                        System.Collections.Generic.IList<SLV> parts = database.WL(messageNode, device.ZW.Z);
                        foreach (SLV part in parts)
                        {
                            OZB partNode = new OZB(messageNode, part);
                            messageNode.XG.ListAdd(partNode);
                            partNode.DH();
                        }
                        messageList.ListAdd(messageNode);
                        messageNode.DH();
                        messageNode.XG.SyncState = EIN.Completed;
                    }
                    messageList.SyncState = EIN.Completed;
                    result = true;
                }
                else
                {
                    messageList.SyncState = EIN.Failed;
                }
            }
            // As in WYB, base.I runs only when the database file was found and loaded.
            return result && base.I(state);
        }
    }

    /// <summary>
    /// Part sync for a single message: it clears and refills that message's part list.
    /// </summary>
    internal sealed class BYB : YMN
    {
        private PZB partList;

        private bool refresh;

        public BYB(PZB list, bool refreshAll, ZALRELIN.Device.SyncCompletedHandler callback, object userState) : base(callback, userState)
        {
            partList = list;
            refresh = refreshAll;
            list.SyncState = EIN.Syncing;
        }

        protected override bool I(object state)
        {
            bool result = false;
            base.YV = 2;
            partList.ListClear();
            // The device is reached four levels up from the part list, through the message, its
            // chat and the conversation list.
            YJB device = partList.JU.JU.JU.JU;
            VZB messageNode = partList.JU;
            base.CV();
            RRB storage = device.BW;
            storage.JU((YMN)this);
            using (NZB database = VYB.I(device.ZW, device.ZW.JL))
            {
                if (database.I)
                {
                    // WL chooses the attachment query by version and splits the message text into
                    // ordered text and attachment parts.
                    System.Collections.Generic.IList<SLV> parts = database.WL(messageNode, device.ZW.Z);
                    foreach (SLV part in parts)
                    {
                        OZB partNode = new OZB(messageNode, part);
                        partList.ListAdd(partNode);
                        partNode.DH();
                    }
                    partList.SyncState = EIN.Completed;
                    result = true;
                }
                else
                {
                    partList.SyncState = EIN.Failed;
                }
            }
            return result && base.I(state);
        }
    }

    /// <summary>
    /// Static helpers for SMS backups: choosing a reader class, building part file paths, mapping
    /// device paths to backup files, encoding lengths and handling country dial prefixes.
    /// </summary>
    internal static class VYB
    {
        public const string oq = "/var/mobile/";

        public const string os = "/var/mobile/Library/";

        public const string DL = "/var/mobile/Library/SMS/";

        public const string LL = "/var/mobile/Library/SMS/Attachments/";

        public const string WL = "/var/mobile/Library/SMS/Parts/";

        public const string QL = "/../";

        /// <summary>
        /// The -shm and -wal names below are the companion files SQLite uses for a database in
        /// write-ahead-log mode.
        /// </summary>
        public const string BL = "/../Library/SMS/sms.db";

        public const string VL = "/../Library/SMS/sms.db-shm";

        public const string OL = "/../Library/SMS/sms.db-wal";

        public const string PL = "/../Library/SMS/EmergencyAlerts/PriorAlerts.plist";

        private const string SmsDatabaseName = "sms.db";

        private const string PreviewLeftSuffix = "-preview-left.jpg";

        private const string PreviewRightSuffix = "-preview-right.jpg";

        private const string PreviewV2LeftSuffix = "-preview_v2-l@2x~iphone.png";

        private const string PreviewV2RightSuffix = "-preview_v2-r@2x~iphone.png";

        private const string JpgExtension = "jpg";

        private const string PngExtension = "png";

        public const char ot = '￼';

        /// <summary>
        /// Filled by the static constructor with 29 entries, two of which share a value. A repeated
        /// key would make Dictionary.Add throw and the type initializer fail.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> countryDialCodes;

        static VYB()
        {
            countryDialCodes = new System.Collections.Generic.Dictionary<string, string>();
            countryDialCodes.Add(GEB.I(49096), GEB.I(49101));
            countryDialCodes.Add(GEB.I(49106), GEB.I(49111));
            countryDialCodes.Add(GEB.I(49118), GEB.I(49123));
            countryDialCodes.Add(GEB.I(49130), GEB.I(49135));
            countryDialCodes.Add(GEB.I(49142), GEB.I(49147));
            countryDialCodes.Add(GEB.I(49154), GEB.I(49159));
            countryDialCodes.Add(GEB.I(49166), GEB.I(49171));
            countryDialCodes.Add(GEB.I(49180), GEB.I(49185));
            countryDialCodes.Add(GEB.I(49192), GEB.I(49101));
            countryDialCodes.Add(GEB.I(49197), GEB.I(49202));
            countryDialCodes.Add(GEB.I(49209), GEB.I(49214));
            countryDialCodes.Add(GEB.I(49221), GEB.I(49226));
            countryDialCodes.Add(GEB.I(49233), GEB.I(49238));
            countryDialCodes.Add(GEB.I(49247), GEB.I(49252));
            countryDialCodes.Add(GEB.I(49259), GEB.I(49264));
            countryDialCodes.Add(GEB.I(49271), GEB.I(49276));
            countryDialCodes.Add(GEB.I(49283), GEB.I(49288));
            countryDialCodes.Add(GEB.I(49297), GEB.I(49302));
            countryDialCodes.Add(GEB.I(49309), GEB.I(49314));
            countryDialCodes.Add(GEB.I(49321), GEB.I(49326));
            countryDialCodes.Add(GEB.I(49335), GEB.I(49340));
            countryDialCodes.Add(GEB.I(49347), GEB.I(49352));
            countryDialCodes.Add(GEB.I(49361), GEB.I(49366));
            countryDialCodes.Add(GEB.I(49373), GEB.I(49378));
            countryDialCodes.Add(GEB.I(49387), GEB.I(49392));
            countryDialCodes.Add(GEB.I(49399), GEB.I(49404));
            countryDialCodes.Add(GEB.I(49411), GEB.I(49416));
            countryDialCodes.Add(GEB.I(49425), GEB.I(49430));
            countryDialCodes.Add(GEB.I(49437), GEB.I(49442));
        }

        /// <summary>
        /// Example choices: major 6 or later gives LYB, exactly 5 gives JGB, and 4 or lower gives
        /// CZB.
        /// </summary>
        public static NZB I(System.Version version, string databasePath)
        {
            NZB reader;
            if (version.Major >= 6)
            {
                reader = new LYB(version, databasePath);
            }
            else if (version.Major == 5)
            {
                reader = new JGB(version, databasePath);
            }
            else
            {
                reader = new CZB(version, databasePath);
            }
            return reader;
        }

        /// <summary>
        /// The directory name is formatted from the low byte of message.VJ and the low four bits of
        /// the message id; for id 37 the second value is 37 &amp; 15 = 5. If that directory is
        /// missing, every output stays empty or false and the method returns false. extension is
        /// read but never changed here.
        /// </summary>
        public static bool I(VZB message, string rootPath, string fileName, int partCount, int partIndex, out string filePath, out string previewPath, ref string extension, out bool isOutgoing)
        {
            filePath = string.Empty;
            previewPath = string.Empty;
            isOutgoing = false;
            int messageId = message.NL;
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(System.IO.Path.Combine(rootPath, string.Format(GEB.I(48942), message.VJ & 255, messageId & 15)));
            if (directory.Exists)
            {
                string partName = string.Format(GEB.I(48981), messageId, partIndex, extension);
                string previewName = string.Format(GEB.I(49004), messageId, partIndex);
                filePath = KEN.I(directory.FullName, partName);
                previewPath = KEN.I(directory.FullName, previewName);
                isOutgoing = message.QJ == VTP.Outgoing;
                return true;
            }
            filePath = string.Empty;
            previewPath = string.Empty;
            isOutgoing = false;
            return false;
        }

        /// <summary>
        /// When path starts with the GEB.I(28049) prefix, compared case-insensitively, that prefix
        /// is swapped for GEB.I(49035) through KEN.DL; any other path is returned as is. A null
        /// path throws at StartsWith.
        /// </summary>
        public static string I(string path)
        {
            if (path.StartsWith(GEB.I(28049), System.StringComparison.InvariantCultureIgnoreCase))
            {
                return KEN.DL(GEB.I(49035), path.Substring(GEB.I(28049).Length));
            }
            return path;
        }

        /// <summary>
        /// Removes three fixed strings from devicePath, prefixes the result through IKB.I and
        /// hashes it with NEN.Z over UTF-8 to get the file name under backupRoot. The method
        /// succeeds only if that file exists. For example, "photo.JPG" yields the extension "JPG",
        /// with leading dots trimmed. A null or empty devicePath returns false.
        /// </summary>
        public static bool I(string backupRoot, string devicePath, out string localPath, out string extension)
        {
            localPath = string.Empty;
            extension = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(devicePath))
                {
                    return false;
                }
                string domainPath = IKB.I(GEB.I(49044), devicePath.Replace(GEB.I(49069), string.Empty).Replace(GEB.I(28049), string.Empty).Replace(GEB.I(48894), string.Empty));
                string hashedName = NEN.Z(domainPath, System.Text.Encoding.UTF8, true);
                string fullPath = KEN.I(backupRoot, hashedName);
                if (!System.IO.File.Exists(fullPath))
                {
                    return false;
                }
                localPath = fullPath;
                string fileExtension = System.IO.Path.GetExtension(devicePath);
                char[] trimChars = TKB.I(1);
                trimChars[0] = '.';
                extension = fileExtension.TrimStart(trimChars);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes value as a length. 0 to 127 take one byte. 128 to 32767 take marker 129 and then
        /// two little-endian bytes, so 300 (0x012C) becomes 129, 44, 1. Larger values take marker
        /// 130 and then four little-endian bytes. Negative values fall to the single truncated
        /// byte.
        /// </summary>
        private static void AppendLength(System.Collections.Generic.List<byte> buffer, int value)
        {
            if (value > 32767)
            {
                buffer.Add(130);
                buffer.Add((byte)value);
                buffer.Add((byte)(value >> 8));
                buffer.Add((byte)(value >> 16));
                buffer.Add((byte)(value >> 24));
            }
            else if (value > 127)
            {
                buffer.Add(129);
                buffer.Add((byte)value);
                buffer.Add((byte)(value >> 8));
            }
            else
            {
                buffer.Add((byte)value);
            }
        }

        /// <summary>
        /// Returns number unchanged when the upper-cased country is not a key, or when number is
        /// null, empty or fails the GEB.I(22123) pattern. Otherwise addPrefix adds the mapped
        /// prefix if it is missing, and false removes it if present. For example, with prefix P and
        /// number "P123", false gives "123". A null country throws at ToUpper.
        /// </summary>
        public static string I(string country, string number, bool addPrefix)
        {
            string result = number;
            if (!countryDialCodes.ContainsKey(country.ToUpper()) || (string.IsNullOrEmpty(result) || !System.Text.RegularExpressions.Regex.IsMatch(result, GEB.I(22123))))
            {
                return result;
            }
            string prefix = countryDialCodes[country.ToUpper()];
            if (addPrefix)
            {
                if (!result.StartsWith(prefix))
                {
                    result = IKB.I(prefix, result);
                }
            }
            else if (result.StartsWith(prefix))
            {
                result = number.Substring(prefix.Length);
            }
            return result;
        }
    }

    /// <summary>
    /// Storage information for a cloud device. It exposes three fixed PYB entries whose sizes stay
    /// zero unless their setters or PYB.VL are called.
    /// </summary>
    internal class OYB : MTP, HIN
    {
        private YJB device;

        private PYB totalSpace;

        private PYB freeSpace;

        private PYB usedSpace;

        private int syncVersion;

        public OYB(YJB owner)
        {
            device = owner;
            totalSpace = new PYB(QNP.Total, GEB.I(49449));
            freeSpace = new PYB(QNP.Free, GEB.I(49460));
            usedSpace = new PYB(QNP.Used, GEB.I(49469));
        }

        internal void AU()
        {
        }

        public JTP NQ
        {
            get
            {
                return totalSpace;
            }
        }

        public JTP QA
        {
            get
            {
                return freeSpace;
            }
        }

        public JTP BA
        {
            get
            {
                return usedSpace;
            }
        }

        public event System.EventHandler VA;

        /// <summary>
        /// Always reports Completed, with no loading step behind it.
        /// </summary>
        public EIN SyncState
        {
            get
            {
                return EIN.Completed;
            }
        }

        public KIN DL
        {
            get
            {
                return KIN.Cloud;
            }
        }

        /// <summary>
        /// The read itself increments the counter: the first read returns 0, the next 1, and so on.
        /// </summary>
        public int SyncVersion
        {
            get
            {
                return syncVersion++;
            }
        }
    }

    /// <summary>
    /// One storage figure with a kind, a display name and byte totals; the constructor leaves all
    /// three totals at 0.
    /// </summary>
    public class PYB : JTP
    {
        private long total;

        private long used;

        private long free;

        private QNP kind;

        private string name = string.Empty;

        public PYB(QNP spaceKind, string title)
        {
            kind = spaceKind;
            name = title;
        }

        /// <summary>
        /// Negative inputs are clamped to 0 and free is then derived as total minus used. For
        /// example, 100 and 30 give 70. Used is not capped at total, so 100 and 150 give -50.
        /// </summary>
        public void VL(QNP spaceKind, long totalBytes, long usedBytes, string title)
        {
            kind = spaceKind;
            total = System.Math.Max(0L, totalBytes);
            used = System.Math.Max(0L, usedBytes);
            free = total - used;
            name = title;
        }

        public long I
        {
            get
            {
                return total;
            }
            // Setting total directly does not recompute free, so DL stays stale until VL runs or
            // DL is set.
            set
            {
                total = value;
            }
        }

        public long Z
        {
            get
            {
                return used;
            }
            // Setting used here leaves free unchanged as well.
            set
            {
                used = value;
            }
        }

        public long DL
        {
            get
            {
                return free;
            }
            set
            {
                free = value;
            }
        }

        public QNP LL
        {
            get
            {
                return kind;
            }
        }

        public string WL
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
