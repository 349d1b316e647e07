using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery.DataEntityReercovery
{
    /// <summary>
    /// Finds the deleted rows of third-party app databases (Viber's Contacts.data, Line.sqlite) with the engine of <see cref="IOSDBRecover"/>.
    /// </summary>
    public static class AppRecover
    {
        public delegate void ScanItemCallBack<T>(T item, int percent);

        [Flags]
        public enum ScanType
        {
            Deleted = IOSDBRecover.ScanType.Deleted,
            ExistItem = IOSDBRecover.ScanType.ExistItem
        }

        public enum ScanDBType
        {
            ViberChat_ChatItems,
            ViberChat_Calllog
        }

        private const IOSDBRecover.ScanType All = IOSDBRecover.ScanType.Deleted | IOSDBRecover.ScanType.ExistItem;

        /// <summary>
        /// Viber: the calls of ZRECENT (DRViberCall), or the chats of ZCONVERSATION that are deleted or hold deleted
        /// messages of ZVIBERMESSAGE (DRViberChat with those messages), found in the Contacts.data of the folder.
        /// </summary>
        public static void Scan<T>(string folder, ScanItemCallBack<T> callback, ScanType scanType, ScanDBType dbType) where T : DREntity, new()
        {
            string path = IOSDBRecover.FindBackupFile(folder, "AppDomainGroup-group.viber.share.container", "com.viber/database/Contacts.data");
            if (path == null)
            {
                return;
            }
            IOSDBRecover.ScanType type = (IOSDBRecover.ScanType)scanType;
            if (dbType == ScanDBType.ViberChat_Calllog)
            {
                Dictionary<long, DRViberMsgNumber> lines = ByRowId(Rows<DRViberMsgNumber>(path, "ZRECENTSLINE", All));
                IOSDBRecover.ScanFile<DRViberCall>(path, "ZRECENT", delegate(DRViberCall call, int percent)
                {
                    call.Contact = Lookup(lines, call.LineId);
                    callback((T)(object)call, percent);
                }, type);
                return;
            }
            Dictionary<long, DRViberMsgNumber> members = ByRowId(Rows<DRViberMsgNumber>(path, "ZPHONENUMBER", All), n => n.MemberId);
            Dictionary<long, DRMessageLocalAttachment> attachments = ByRowId(Rows<DRMessageLocalAttachment>(path, "ZATTACHMENT", All));
            Dictionary<long, DRViberChat> chats = ByRowId(Rows<DRViberChat>(path, "ZCONVERSATION", All));
            List<DRViberChat> found = new List<DRViberChat>();
            foreach (DRViberChat chat in chats.Values)
            {
                if (chat.Deleted && (type & IOSDBRecover.ScanType.Deleted) != 0)
                {
                    found.Add(chat);
                }
            }
            foreach (DRViberMessage msg in Rows<DRViberMessage>(path, "ZVIBERMESSAGE", type))
            {
                msg.Number = Lookup(members, msg.MemberId);
                msg.LocationMOVAttach = Lookup(attachments, msg.AttachmentId);
                DRViberChat chat = Lookup(chats, msg.ChatId);
                if (chat == null)
                {
                    chat = new DRViberChat();
                    chat.RowID = msg.ChatId;
                    chat.Deleted = true;
                    chats[msg.ChatId] = chat;
                }
                if (!found.Contains(chat))
                {
                    found.Add(chat);
                }
                chat.Messages.Add(msg);
            }
            for (int i = 0; i < found.Count; i++)
            {
                callback((T)(object)found[i], (i + 1) * 100 / found.Count);
            }
        }

        /// <summary>
        /// Line: the deleted messages of ZMESSAGE in a Line.sqlite, with their chat (ZCHAT) and sender (ZUSER).
        /// </summary>
        internal static void ScanLine(string dbPath, IOSDBRecover.ScanItemCallBack<DRLineMessage> callback)
        {
            Dictionary<long, DRLineMessage> chats = ByRowId(Rows<DRLineMessage>(dbPath, "ZCHAT", All));
            Dictionary<long, DRLineMessage> users = ByRowId(Rows<DRLineMessage>(dbPath, "ZUSER", All));
            IOSDBRecover.ScanFile<DRLineMessage>(dbPath, "ZMESSAGE", delegate(DRLineMessage msg, int percent)
            {
                DRLineMessage chat = Lookup(chats, msg.ChatId);
                DRLineMessage user = Lookup(users, msg.SenderId);
                msg.ChatMid = chat == null ? null : chat.Mid;
                msg.Sender = user == null ? null : user.Mid;
                callback(msg, percent);
            }, IOSDBRecover.ScanType.Deleted);
        }

        private static List<T> Rows<T>(string path, string table, IOSDBRecover.ScanType type) where T : DREntity, new()
        {
            List<T> rows = new List<T>();
            IOSDBRecover.ScanFile<T>(path, table, delegate(T item, int percent) { rows.Add(item); }, type);
            return rows;
        }

        /// <summary>The rows by rowid (or by the given key); a live row wins over a deleted one of the same key.</summary>
        private static Dictionary<long, T> ByRowId<T>(List<T> rows, Func<T, long> key = null) where T : DREntity
        {
            Dictionary<long, T> result = new Dictionary<long, T>();
            foreach (T row in rows)
            {
                long id = key == null ? row.RowID : key(row);
                if (id != 0 && !result.ContainsKey(id))
                {
                    result[id] = row;
                }
            }
            return result;
        }

        private static T Lookup<T>(Dictionary<long, T> rows, long rowId) where T : class
        {
            T row;
            return rows.TryGetValue(rowId, out row) ? row : null;
        }
    }

    /// <summary>A member's phone number (ZPHONENUMBER: ZMEMBER, ZPHONE) or call line (ZRECENTSLINE) of Viber: the phone number.</summary>
    public class DRViberMsgNumber : DREntity
    {
        public string Number
        {
            get { return GetString("ZPHONENUMBER") ?? GetString("ZPHONE"); }
        }

        internal long MemberId
        {
            get { return GetInt64("ZMEMBER"); }
        }
    }

    /// <summary>An attachment of Viber (ZATTACHMENT).</summary>
    public class DRMessageLocalAttachment : DREntity
    {
        public void Fill(BaseViberAttachmentRecord record)
        {
            ViberDB.DBAttachment db = new ViberDB.DBAttachment();
            db.id = (int)RowID;
            db.name = GetString("ZNAME");
            db.type = GetString("ZTYPE");
            db.path = GetString("ZPATH");
            db.date = GetDouble("ZDATE");
            db.Fill(record);
            record.IsRecovered = Deleted;
        }
    }

    /// <summary>A message of Viber (ZVIBERMESSAGE).</summary>
    public class DRViberMessage : DREntity
    {
        public DRViberMsgNumber Number { get; set; }

        public DRMessageLocalAttachment LocationMOVAttach { get; set; }

        internal long ChatId
        {
            get { return GetInt64("ZCONVERSATION"); }
        }

        internal long MemberId
        {
            get { return GetInt64("ZPHONENUMINDEX"); }
        }

        internal long AttachmentId
        {
            get { return GetInt64("ZATTACHMENT"); }
        }

        public string Body
        {
            get { return GetString("ZTEXT"); }
        }

        public DateTime Date
        {
            get { return DateTimeUtils.DateTimeFrom2001(GetDouble("ZDATE")); }
        }

        public void Fill(BaseViberMessageRecord record)
        {
            ViberDB.DBMessage db = new ViberDB.DBMessage();
            db.id = (int)RowID;
            db.number = Number == null ? null : Number.Number;
            db.text = Body;
            db.date = GetDouble("ZDATE");
            db.state = GetString("ZSTATE");
            db.attachmentid = (int)AttachmentId;
            db.Fill(record);
            record.IsRecovered = Deleted;
        }
    }

    /// <summary>A chat of Viber (ZCONVERSATION) with the messages found for it.</summary>
    public class DRViberChat : DREntity
    {
        private List<DRViberMessage> messages = new List<DRViberMessage>();

        public long ChatSessionID
        {
            get { return RowID; }
        }

        public List<DRViberMessage> Messages
        {
            get { return messages; }
        }

        public void Fill(BaseViberChatRecord record)
        {
            record.id = (int)RowID;
            record.IsRecovered = Deleted;
            record.time = GetValue("ZDATE") != null ? DateTimeUtils.DateTimeFrom2001(GetDouble("ZDATE")) : DateTime.MinValue;
            foreach (DRViberMessage msg in messages)
            {
                if (msg.Number != null && msg.Number.Number != null)
                {
                    record.numberInfos.CheckAdd(msg.Number.Number);
                }
                record.snippet = msg.Body;
            }
        }
    }

    /// <summary>A call of Viber (ZRECENT).</summary>
    public class DRViberCall : DREntity
    {
        public DRViberMsgNumber Contact { get; set; }

        internal long LineId
        {
            get { return GetInt64("ZRECENTSLINE"); }
        }

        public DateTime Date
        {
            get { return DateTimeUtils.DateTimeFrom2001(GetDouble("ZDATE")); }
        }

        public double Duration
        {
            get { return GetDouble("ZDURATION"); }
        }

        public void Fill(BaseViberCallLog record)
        {
            ViberDB.DBCall db = new ViberDB.DBCall();
            db.id = (int)RowID;
            db.number = Contact == null ? null : Contact.Number;
            db.date = GetDouble("ZDATE");
            db.duration = Duration;
            db.calltype = GetString("ZCALLTYPE");
            db.Fill(record);
            record.IsRecovered = Deleted;
        }
    }

    /// <summary>A row of Line.sqlite: a message (ZMESSAGE), or the mid of a chat (ZCHAT) or user (ZUSER).</summary>
    public class DRLineMessage : DREntity
    {
        internal string ChatMid;
        internal string Sender;

        internal string Mid
        {
            get { return GetString("ZMID"); }
        }

        internal int ChatId
        {
            get { return (int)GetInt64("ZCHAT"); }
        }

        internal long SenderId
        {
            get { return GetInt64("ZSENDER"); }
        }

        internal string Body
        {
            get { return GetString("ZTEXT"); }
        }

        /// <summary>ZTIMESTAMP: milliseconds since 1970 (a number or its text).</summary>
        internal DateTime Time
        {
            get
            {
                double ms;
                if (!double.TryParse(GetValue("ZTIMESTAMP") as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out ms))
                {
                    ms = GetDouble("ZTIMESTAMP");
                }
                return DateTimeUtils.DateTimeFrom1970(ms / 1000);
            }
        }

        internal void Fill(BaseLineMessageRecord record)
        {
            record.id = (int)RowID;
            record.number = Sender;
            record.text = Body;
            record.time = Time;
            record.IsRecovered = Deleted;
        }
    }
}
