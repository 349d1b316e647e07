/*
 * Reads an SMS SQLite database from a device backup, giving chat threads, the messages in a thread
 * and the total message count. It also holds row types shaped like that database's tables. The
 * public methods run the SQL constants through one SQLiteHelper opened on the given path and
 * convert each row into SMSChatItem or SMSMsg objects through their Covert methods. The static
 * constructor registers custom SQLite scalar functions before any instance exists. Callers should
 * dispose the object so the helper is released.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Data.SQLite;

using LANDAVO.Device.Core.BaseFramework.Utility;
using LANDAVO.Device.Core.BaseFramework.Tasks;
using LANDAVO.Device.Core.BaseFramework.Tasks.EventArgs;
using LANDAVO.Device.Core.BaseFramework.DBHelper;
using LANDAVO.Device.Core.DeviceInfo.Models.MediaInfo;

using ZALRELIN = LANDAVO.Device.Core.DeviceInfo.Models.MediaInfo.MediaInfo;
using WU4 = LANDAVO.Device.Core.BaseFramework.Utility.StreamUtility.StreamStatic;

namespace LANDAVO.Device.Core.iCloudDevice.Service.BackupService
{
    internal sealed partial class SMSBackupDB : BaseDB, IDisposable
    {
        /// <summary>
        /// Stored from the constructor but not read anywhere in this class.
        /// </summary>
        private Version _SMSDBVersion;
        private string _SMSDBPath;
        /// <summary>
        /// Created once in the constructor and used by every query method; released only by
        /// Dispose(true).
        /// </summary>
        private SQLiteHelper _DBHelper;

        // 获取短信数据库的总数目
        private const string SMS_TOTAL_SQL = "select count(*) from message";

        // 获取短信聊天会话
        private const string SMS_CHAT_SQL = "select chat.ROWID as id, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,"+
                                            "chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, "+
                                            "handle.address as number "+
                                            "from msg_group as chat "+
                                            "left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id " +
                                            "left outer join (select msg.group_id as chat_id, count(msg.ROWID) as msgcount, count(case when msg.read == 0 then 1 else NULL end) as unread_count, " +
                                            "max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date " +
                                            "from message as msg group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id order by date desc, id desc";

        // 获取短信记录
        private const string SMS_MSG_SELECT = "select message.ROWID as id, message.subject, message.text, message.date, " +
                                                " message.address as number, message.read as is_read, message.flags from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";
        private const string SMS_MSG_SQL = SMS_MSG_SELECT;
        /// <summary>
        /// Appends a group filter to the shared select, so thread queries return the same columns
        /// as SMS_MSG_SQL.
        /// </summary>
        private const string SMS_THREAD_MSG_SQL = SMS_MSG_SELECT + " where message.group_id=@chat_id";

        // 获取短信附件
        private const string SMS_PIECE_SQL = "select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";
        private const string SMS_MEMBER_SQL = "select * from group_member where group_id=@group_id and address=@address";

        /// <summary>
        /// RegisterFunction makes read and delete_attachment_path callable by name from SQL on
        /// SQLite connections opened after this type is initialized.
        /// </summary>
        static SMSBackupDB()
        {
            SQLiteFunction.RegisterFunction(typeof(SQLiteRead));
            SQLiteFunction.RegisterFunction(typeof(SQLiteDeleteAttachmentPath));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="version"></param>
        /// <param name="sms_db_path"></param>
        public SMSBackupDB(Version version, string sms_db_path)
        {
            _SMSDBVersion = version;
            _SMSDBPath = sms_db_path;
            _DBHelper = new SQLiteHelper(_SMSDBPath);
        }

        /// <summary>
        /// Calls Dispose(false), so the finalizer never touches the helper, which is a managed
        /// object that may already be finalized.
        /// </summary>
        ~SMSBackupDB()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Only an explicit Dispose() passes true, and only then is the helper disposed.
        /// </summary>
        public void Dispose(bool isDisposing)
        {
            if (isDisposing && _DBHelper != null) _DBHelper.Dispose();
        }

        public bool IsExist
        {
            get
            {
                // Tests only that a file exists at the path; it does not open it or check that it
                // holds an SMS database.
                return File.Exists(_SMSDBPath);
            }
        }

        /// <summary>
        /// Runs SMS_CHAT_SQL and copies each row into a fresh SMSChatItem in query order, newest
        /// thread first.
        /// </summary>
        public IList<SMSChatItem> GetMySMSChat()
        {
            IList<SMSChatItem> chatList = new List<SMSChatItem>();

            var lists = GetSMSChat();
            foreach (SMSChatGroup item in lists)
            {
                SMSChatItem msgChat = new SMSChatItem();
                item.Covert(msgChat);
                chatList.Add(msgChat);
            }
            return chatList;
        }

        /// <summary>
        /// Looks up messages by chat.Tid as the group id. The chat is marked Running only when at
        /// least one message is found; a null or empty result returns an empty list and leaves the
        /// state unchanged.
        /// </summary>
        public IList<SMSMsg> GetMySMSMessages(SMSChat chat, string path)
        {
            IList<SMSMsg> messageList = new List<SMSMsg>();
            var messages = GetSMSMessages(chat.Tid);
            if (messages != null)
            {
                if (messages.Count > 0)
                {
                    chat.State = MailTransmitState.Running;
                    foreach (SMSMessage item in messages)
                    {
                        SMSMsg message = new SMSMsg();
                        // Each message gets the chat and the path, so the conversion can use both.
                        item.Covert(chat, message, path);
                        messageList.Add(message);
                    }
                }
            }

            return messageList;
        }

        public IList<string> GetParties()
        {
            return null;
        }

        public int GetCountSMS()
        {
            // Passes an empty parameter array because the count query has no placeholders; every
            // row in message is counted.
            return _DBHelper.Count(SMS_TOTAL_SQL, new SQLiteParameter[0]);
        }

        private IList<SMSMemberGroup> GetSMSMember(int group_id, string address)
        {
            // Both the group id and the address must match, so a member is found only within that
            // group.
            return _DBHelper.GetList<SMSMemberGroup>(SMS_MEMBER_SQL, new SQLiteParameter("@group_id", group_id), new SQLiteParameter("@address", address));
        }

        private IList<SMSChatGroup> GetSMSChat()
        {
            return _DBHelper.GetList<SMSChatGroup>(SMS_CHAT_SQL);
        }

        private IList<SMSMessage> GetSMSMessages()
        {
            return _DBHelper.GetList<SMSMessage>(SMS_MSG_SQL);
        }

        private IList<SMSMessage> GetSMSMessages(int chat_id)
        {
            return _DBHelper.GetList<SMSMessage>(SMS_THREAD_MSG_SQL, new SQLiteParameter("@chat_id", chat_id));
        }

        private IList<SMSAttachmentGroup> GetSMSAttachments(int msg_id)
        {
            return _DBHelper.GetList<SMSAttachmentGroup>(SMS_PIECE_SQL, new SQLiteParameter("@msg_id", msg_id));
        }

        internal partial class SMSChatGroup
        {
            public int id;
            public int msgcount;
            public int unread_count;
            public int lastmsgid;
            public string number;
            public string text;
            public long date;

            public SMSChatGroup()
            { }
        }

        internal partial class SMSMessage
        {
            public int id;
            public string subject;
            public string text;
            public string number;
            public long date;
            public bool is_read;
            public int flags;

            public SMSMessage()
            { }
        }

        internal partial class SMSAttachmentGroup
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

            public SMSAttachmentGroup()
            { }
        }

        [XmlRoot("msg_group")]
        internal partial class SMSChatGroup_CS
        {
            public int ROWID;
            public int type = 0;
            public int newest_message = 0;
            public int unread_count = 0;
            public int hash = 0;

            /// <summary>
            /// 计算簇内地址最后4位数的hash值
            /// </summary>
            /// <param name="numbers"></param>
            /// <returns></returns>
            private int Hash(string[] numbers)
            {
                if (numbers != null)
                {
                    if (numbers.Length > 0)
                    {
                        StringBuilder str = new StringBuilder();
                        foreach (string number in numbers)
                        {
                            // 最后4位数字取出来
                            if (number.Length > 4)
                            {
                                str.Append(number.Substring(number.Length - 4));
                            }
                            else
                            {
                                str.Append(number);
                            }
                        }
                        // 计算hash值
                        return this.Hash(Encoding.UTF8.GetBytes(str.ToString()));
                    }
                }

                return 0;
            }

            /// <summary>
            /// 计算字节数组的hash值
            /// </summary>
            /// <param name="bytes"></param>
            /// <returns></returns>
            private int Hash(byte[] bytes)
            {
                if (bytes != null)
                {
                    if (bytes.Length > 0)
                    {
                        long fnv_32_prime = 0x01000193;
                        long hash = 0x811c9dc5;

                        for (int i = 0; i < bytes.Length; i++)
                        {
                            hash = (long)(fnv_32_prime * ((long)hash ^ (int)bytes[i]));
                        }
                        return (int)hash;
                    }
                }

                return 0;
            }
        }

        [XmlRoot("msg_pieces")]
        internal class SMSAttachmentGroup_CS
        {
            public int ROWID = 0;
            public int message_id;
            public byte[] data = null;
            public int part_id = 0;
            public int preview_part = 0;
            public string content_type = null;
            public int height = 0;
            public int version = 1;
            public int flags = 0;
            public string content_id = null;
            public string content_loc = null;
            public byte[] headers = null;

            public SMSAttachmentGroup_CS(SMSDB.SMSAttachmentGroup group)
            {
                this.message_id = group.message_id;
                this.part_id = group.part_id;
                this.preview_part = group.part_id;
                this.content_type = string.Empty;
                this.version = 1;
            }

            /// <summary>
            /// Builds a msg_pieces row from an attachment. The row id and file name come from its
            /// Meta, and message_id comes from the attachment's chat Tid.
            /// </summary>
            public SMSAttachmentGroup_CS(SMSAttachment attachment)
            {
                var meta = attachment.Meta;
                this.ROWID = meta.id;
                this.message_id = attachment.Chat.Tid;
                this.content_loc = meta.fileName;
                this.content_type = attachment.MIME;
                // content_id is the string of Seq plus one. For example, Seq 0 gives part_id 0 and
                // content_id "1". A negative Seq leaves part_id at 0 and content_id null.
                int part_id = attachment.Seq;
                if (part_id >= 0)
                {
                    this.part_id = part_id;
                    this.content_id = (part_id + 1).ToString();
                }

                // A missing MIME type or a Text media type marks the piece with flag 4. Its text,
                // if present, is stored as UTF-8 bytes in data, so data stays null for empty text.
                if (string.IsNullOrEmpty(attachment.MIME) || attachment.MediaType == ZALRELIN.MediaType.Text)
                {
                    this.flags = 4;
                    if (!string.IsNullOrEmpty(meta.text))
                    {
                        this.data = Encoding.UTF8.GetBytes(meta.text);
                    }
                }

                this.version = 1;
                // The constructor always sets preview_part to -1, overriding the field's default
                // of 0.
                this.preview_part = -1;
            }
        }
        [XmlRoot("group_member")]        
        internal class SMSMemberGroup
        {
            public int ROWID = 0;
            public int group_id;
            public string address;
            public string country;
            
            public SMSMemberGroup()
            {}
        }

        /// <summary>
        /// 自定义函数read(x)，返回x的整数值
        /// </summary>
        [SQLiteFunction(Arguments = 1, Name = "read", FuncType = FunctionType.Scalar)]
        private class SQLiteRead : SQLiteFunction
        {
            /// <summary>
            /// Converts the first argument with Convert.ToInt32, so a value that cannot be
            /// converted throws instead of returning a number.
            /// </summary>
            public override object Invoke(object[] args)
            {
                // 错误的参数时，返回33
                if (args.Length < 1) return 33;
                return System.Convert.ToInt32(args[0]);
            }
        }

        /// <summary>
        /// 自定义函数delete_attachment_path(x)，x为合法的用户文件路径，
        /// </summary>
        [SQLiteFunction(Arguments = 1, Name = "delete_attachment_path", FuncType = FunctionType.Scalar)]
        private class SQLiteDeleteAttachmentPath : SQLiteFunction
        {
            /// <summary>
            /// Returns the first argument as a string; with fewer than one argument it returns an
            /// empty string.
            /// </summary>
            public override object Invoke(object[] args)
            {
                // 错误的参数时，返回空字符串
                if (args.Length < 1) return string.Empty;
                return System.Convert.ToString(args[0]);
            }
        }

        /// <summary>
        /// 自定义函数before_delete_attachment_path
        /// </summary>
        [SQLiteFunction(Arguments = 2, Name = "before_delete_attachment_path", FuncType = FunctionType.Scalar)]
        private class SQLiteBeforeDeleteAttachmentPath : SQLiteFunction
        {
            /// <summary>
            /// Returns true only when the first argument converts to an int greater than 0 and the
            /// second argument's text is non-empty. For example, (12, "a.jpg") gives true, while
            /// (0, "x") or (12, "") give false. Any exception, including a failed conversion or a
            /// null second argument, is caught and gives false.
            /// </summary>
            public override object Invoke(object[] args)
            {
                bool result = true;

                if (args.Length < 2) return false;
                try
                {
                    int msg_id = System.Convert.ToInt32(args[0]);
                    if (string.IsNullOrEmpty(args[1].ToString()) || msg_id <= 0)
                        result = false;
                }
                catch
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// None and Zero both equal 0, so a zero value matches either name.
        /// </summary>
        public enum AttachmentType { 
            None = 0,
            Zero = 0,
            Jpeg = 2,
            Gif = 3,
            Audio = 5,
            Video = 0x21,
            Text = 0x23,
            VCard = 0x4003,
        }

        [XmlRoot("madrid_attachment")]
        internal partial class HZB
        {
            public int ROWID = 0;
            public string attachment_guid = null;
            public long created_date = 0;
            public long start_date = 0;
            public string filename;
            public string uti_type;
            public string mime_type;
            public int transfer_state;
            public bool is_incoming;
            public int message_id = 0;
        }

        [XmlRoot("madrid_chat")]
        internal partial class YZB
        {
            public int ROWID = 0;
            public string address;
            public long date = 0;
            public string text = null;
            public int flags = 0;
            public int replace = 0;
            public string svc_center = null;
            public int group_id = 0;
            public int association_id = 0;
            public int height = 0;
            public int UIFlags = 0;
            public int version = 1;
            public string subject = null;
            public string country = null;
            public byte[] headers = null;
            public byte[] recipients = null;
            public bool read = false;
        }
    }
}
