/*
 * Reads a message database through a ZKK connection. Its SQL constants touch only msg_group,
 * group_member, message and msg_pieces, with no madrid columns. The static constructor fills four
 * string arrays from DTE.I and hands the LQE and MQE SQL functions to WKK.I while holding a lock
 * on ZKK.I. Each instance keeps one ZKK for its path: BB turns every message row into a ZVB, CB
 * builds YVB parts only from msg_pieces rows, and DB returns null.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    using System.Data.Common;
    using System.Xml.Schema;

    internal sealed partial class OQE : AQE, IDisposable
    {
        private System.Version version;
        private string databasePath;
        /// <summary>
        /// Created once in the constructor and shared by every query helper.
        /// </summary>
        private ZKK database;
        private static readonly string[] firstList;
        private static readonly string[] secondList;
        private static readonly string[] thirdList;
        private static readonly string[] fourthList;
        private const string CountMessagesSql = "select count(*) from message";
        /// <summary>
        /// Chats come only from msg_group: member addresses joined by ';' become number, and unread
        /// counts rows with read = 0. Rows are ordered newest date first, then highest id.
        /// </summary>
        private const string ChatsSql = "select chat.ROWID as id, chat_msg_stat.msgcount as msgcount, chat_msg_stat.unread_count as unread_count,chat_msg_stat.lastmsgid as lastmsgid, chat_msg_stat.text as text, chat_msg_stat.subject as subject, chat_msg_stat.date as date, handle.address as number from msg_group as chat left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on chat.ROWID=handle.group_id left outer join (select msg.group_id as chat_id, count(msg.ROWID) as msgcount, count(case when msg.read == 0 then 1 else NULL end) as unread_count, max(msg.ROWID) as lastmsgid, msg.text as text, msg.subject as subject, msg.date as date from message as msg group by msg.group_id) as chat_msg_stat on chat.ROWID=chat_msg_stat.chat_id order by date desc, id desc";
        /// <summary>
        /// Every message row, with its address as number; the trailing space leaves room for an
        /// appended clause.
        /// </summary>
        private const string MessagesSql = "select message.ROWID as id, message.subject, message.text, message.date,  message.address as number, message.read as is_read, message.flags from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id ";
        private const string ChatMessagesSql = "select message.ROWID as id, message.subject, message.text, message.date,  message.address as number, message.read as is_read, message.flags from message left outer join (select group_id, group_concat(address, ';') as address from group_member group by group_id) as handle on message.group_id=handle.group_id  where message.group_id=@chat_id";
        /// <summary>
        /// Pieces without a content_id are left out; the rest are ordered by content_id.
        /// </summary>
        private const string MessagePiecesSql = "select * from msg_pieces where message_id=@msg_id and content_id is not null order by content_id";
        private const string GroupMemberSql = "select * from group_member where group_id=@group_id and address=@address";

        /// <summary>
        /// Runs once before OQE is first used. The lock on ZKK.I serializes the WKK.I calls with
        /// other code that locks that object, and the finally block releases it even if a call
        /// throws.
        /// </summary>
        static OQE()
        {
            string[] first = CUE.I(2);
            first[0] = DTE.I(0x7ACE);
            first[1] = DTE.I(0x7B19);
            firstList = first;
            string[] second = CUE.I(1);
            second[0] = DTE.I(0x7B70);
            secondList = second;
            string[] third = CUE.I(1);
            third[0] = DTE.I(0x7BB7);
            thirdList = third;
            string[] fourth = CUE.I(4);
            fourth[0] = DTE.I(0x7C04);
            fourth[1] = DTE.I(0x7C2F);
            fourth[2] = DTE.I(0x7C60);
            fourth[3] = DTE.I(0x7C87);
            fourthList = fourth;
            object syncRoot = ZKK.I;
            System.Threading.Monitor.Enter(syncRoot);
            try
            {
                WKK.I(typeof(LQE));
                WKK.I(typeof(MQE));
            }
            finally
            {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }

        public OQE(System.Version version, string databasePath)
        {
            this.version = version;
            this.databasePath = databasePath;
            this.database = new ZKK(this.databasePath, SQLiteConnectionFlags.LogCallbackException);
        }

        /// <summary>
        /// EB ignores its argument, so this path also reaches the ZKK's Dispose.
        /// </summary>
        ~OQE()
        {
            EB(false);
        }

        public void Dispose()
        {
            EB(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the database whatever the value of disposing, on both the Dispose and finalizer
        /// paths.
        /// </summary>
        public void EB(bool disposing)
        {
            this.database.Dispose();
        }

        /// <summary>
        /// True when a file exists at the stored path at the time of the call.
        /// </summary>
        public bool I
        {
            get
            {
                return File.Exists(this.databasePath);
            }
        }

        public IList<ZVB> BB()
        {
            List<ZVB> result = new List<ZVB>();
            IList<DQE> messages = GetAllMessages();
            foreach (DQE dqe in messages)
            {
                ZVB item = new ZVB();
                dqe.I(item);
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Returns only the msg_pieces rows for builder.TB, in content_id order; the text and
        /// attachment data of builder are not read. When at least one piece exists, builder.NP is
        /// set to GEI.Z before any is converted. No pieces gives an empty list.
        /// </summary>
        public IList<YVB> CB(VPE builder, string profilePath)
        {
            List<YVB> result = new List<YVB>();
            IList<EQE> pieces = GetMessagePieces(builder.TB);
            if ((pieces != null) && (pieces.Count > 0))
            {
                builder.NP = GEI.Z;
                foreach (EQE eqe in pieces)
                {
                    YVB item = new YVB();
                    eqe.I(builder, item, profilePath);
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Always null, so callers get null here rather than an empty list.
        /// </summary>
        public IList<string> DB()
        {
            return null;
        }

        public int Z()
        {
            return this.database.Z(DTE.I(0x6DBF), DUE.I(0));
        }

        private IList<JQE> GetGroupMembers(int groupId, string address)
        {
            return this.database.I<JQE>(DTE.I(0x6DF8), new SQLiteParameter[] { new SQLiteParameter(DTE.I(0x6E8A), (object) groupId), new SQLiteParameter(DTE.I(0x6E9D), (object) address) });
        }

        private IList<CQE> GetChats()
        {
            return this.database.I<CQE>(DTE.I(0x6EAE));
        }

        private IList<DQE> GetAllMessages()
        {
            return this.database.I<DQE>(DTE.I(0x74D8));
        }

        /// <summary>
        /// The chat id is an int msg_group id, bound under DTE.I(0x79EC).
        /// </summary>
        private IList<DQE> GetGroupMessages(int chatId)
        {
            return this.database.I<DQE>(DTE.I(0x7742), new SQLiteParameter[] { new SQLiteParameter(DTE.I(0x79EC), (object) chatId) });
        }

        /// <summary>
        /// Binds the message id under DTE.I(0x7ABF); the rows are mapped to EQE.
        /// </summary>
        private IList<EQE> GetMessagePieces(int messageId)
        {
            return this.database.I<EQE>(DTE.I(0x79FD), new SQLiteParameter[] { new SQLiteParameter(DTE.I(0x7ABF), (object) messageId) });
        }

        /// <summary>
        /// Field names match ChatsSql aliases; number holds the ';'-joined member addresses.
        /// </summary>
        internal class CQE
        {
            public int id;
            public int msgcount;
            public int unread_count;
            public int lastmsgid;
            public string number;
            public string text;
            public long date;
        }

        internal partial class DQE
        {
            /// <summary>
            /// Message row without madrid data; flags comes straight from the message table.
            /// </summary>
            public int id;
            public string subject;
            public string text;
            public string number;
            public long date;
            public bool is_read;
            public int flags;
        }

        internal partial class EQE
        {
            /// <summary>
            /// msg_pieces row; CB converts each into a YVB part through EQE.I.
            /// </summary>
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
        internal class GQE
        {
            public int ROWID;
            public int type;
            public int newest_message;
            public int unread_count;
            public int hash;

            /// <summary>
            /// Joins the last four characters of each address, or the whole address when shorter,
            /// then hashes the UTF-8 bytes. Example: {"abcdefg", "xy"} gives "defgxy". A null or
            /// empty array returns 0, and a null element throws.
            /// </summary>
            private int I(string[] addresses)
            {
                if ((addresses != null) && (addresses.Length > 0))
                {
                    StringBuilder builder = new StringBuilder();
                    string[] strArray = addresses;
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        string str = strArray[i];
                        if (str.Length > 4)
                        {
                            builder.Append(str.Substring(str.Length - 4));
                        }
                        else
                        {
                            builder.Append(str);
                        }
                    }
                    return this.I(Encoding.UTF8.GetBytes(builder.ToString()));
                }
                return 0;
            }

            /// <summary>
            /// 32-bit FNV-1a. Starts from 0x811c9dc5, and for each byte XORs it in and multiplies
            /// by 0x1000193, wrapping modulo 2^32 in the default unchecked context. The uint result
            /// is reinterpreted as int and may be negative. Null or empty data returns 0.
            /// </summary>
            private int I(byte[] data)
            {
                int index;
                if ((data != null) && (data.Length > 0))
                {
                    uint product = 0;
                    uint hashValue = 0x811c9dc5;
                    for (index = 0; index < data.Length; index++)
                    {
                        product = 0x1000193u * (hashValue ^ data[index]);
                        hashValue = product;
                    }
                    return (int)hashValue;
                }
                return 0;
            }
        }

        public enum FQE
        {
            I = 0,
            Z = 0,
            AB = 2,
            BB = 3,
            CB = 5,
            DB = 0x21,
            EB = 0x23,
            FB = 0x4003
        }

        [XmlRoot("msg_pieces")]
        internal class IQE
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
            /// Copies message_id and part_id, sets content_type to an empty string and version to
            /// 1; the other fields keep their defaults.
            /// </summary>
            public IQE(OQE.IQE source)
            {
                this.message_id = source.message_id;
                this.part_id = source.part_id;
                this.preview_part = source.part_id;
                this.content_type = string.Empty;
                this.version = 1;
            }
        }

        [XmlRoot("group_member")]
        internal class JQE
        {
            public int ROWID;
            public int group_id;
            public string address;
            public string country;
        }

        /// <summary>
        /// Scalar function read: returns its argument as int, or 0x21 (33) with no arguments.
        /// </summary>
        [SQLiteFunction(Arguments=1, Name="read", FuncType=FunctionType.Scalar)]
        private class LQE : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length < 1)
                {
                    return 0x21;
                }
                return Convert.ToInt32(args[0]);
            }
        }

        /// <summary>
        /// Scalar function delete_attachment_path: returns its argument as a string, or an empty
        /// string with no arguments.
        /// </summary>
        [SQLiteFunction(Arguments=1, Name="delete_attachment_path", FuncType=FunctionType.Scalar)]
        private class MQE : SQLiteFunction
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
        /// Returns true only with at least two arguments, a first that converts to an int above
        /// zero, and a second whose text is non-empty. Example: (5, "x") is true and (0, "x") is
        /// false. A first argument that fails to convert throws inside the try and gives false, as
        /// does a null second argument.
        /// </summary>
        [SQLiteFunction(Arguments=2, Name="before_delete_attachment_path", FuncType=FunctionType.Scalar)]
        private class NQE : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                bool flag = true;
                if (args.Length < 2)
                {
                    return false;
                }
                try
                {
                    int num = Convert.ToInt32(args[0]);
                    if (string.IsNullOrEmpty(args[1].ToString()) || (num <= 0))
                    {
                        flag = false;
                    }
                }
                catch
                {
                    flag = false;
                }
                return flag;
            }
        }
        
        /// <summary>
        /// madrid_attachment record with a guid, file and mime data, and the id of its message.
        /// </summary>
        [XmlRoot("madrid_attachment")]
        internal class HQE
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
        /// Message columns without the madrid_ fields.
        /// </summary>
        [XmlRoot("madrid_chat")]
        internal class KQE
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
        }
    }
}
