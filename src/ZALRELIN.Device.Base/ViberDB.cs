using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Base
{
    public class BaseViberChatRecord : BaseMsgThreadRecord
    {
    }

    public class BaseViberMessageRecord : BaseMsgItemRecord
    {
        public int attachmentid;
        public string state;
        public CallType calltype;
        public ExtCallType extcalltype;
        public TimeSpan duration;
    }

    public class BaseViberAttachmentRecord : BaseAttachmentRecord
    {
    }

    public class BaseViberCallLog : BaseCalllogRecord
    {
    }

    public interface IViberThread : IMsgThread
    {
        int Id { get; }
    }

    public interface IViberMsgItem : IMsgItem2
    {
    }

    public interface IViberAttachment : IAttachment2
    {
    }

    public interface IViberThreadList : IMsgThreadList
    {
        IViberThread Find(int id);
    }

    public interface IViberMsgItemList : IMsgItemList
    {
        IViberMsgItem Find(int id);
    }

    public interface IViberCallLogList : ICallItemList
    {
    }

    public interface IViberManager : IMsgResManager
    {
        IViberCallLogList CallLogs { get; }
    }

    public interface IViberDB
    {
        int ClearAll();
        int UpdateCallItem(ICallItem item);
        int UpdateItem(IViberThread thread);
    }

    /// <summary>
    /// Viber's Contacts.data (Core Data): ZCONVERSATION, ZVIBERMESSAGE, ZPHONENUMBER, ZATTACHMENT, ZRECENT, ZRECENTSLINE.
    /// </summary>
    public sealed class ViberDB : IViberDB, IDisposable
    {
        public const string FileId = "83b9310399a905c7781f95580174f321cd18fd97";

        internal class DBChat
        {
            public int id;
            public double date;
            public string snippet;
        }

        internal class DBMessage
        {
            public int id;
            public string number;
            public string text;
            public double date;
            public string state;
            public int attachmentid;

            /// <summary>Viber's ZSTATE: "received"/"read" for incoming messages, "send"/"delivered"/... for outgoing ones.</summary>
            internal void Fill(BaseViberMessageRecord record)
            {
                record.id = id;
                record.number = number;
                record.text = text;
                record.time = DateTimeUtils.DateTimeFrom2001(date);
                record.state = state;
                record.attachmentid = attachmentid;
            }
        }

        internal class DBAttachment
        {
            public int id;
            public string name;
            public string type;
            public string path;
            public double date;

            internal void Fill(BaseViberAttachmentRecord record)
            {
                record.From(name, name, MimeTypes.MimeTypeByExtension(Path.GetExtension(name ?? string.Empty).TrimStart('.')), ViberMediaType(type));
                record.id = id;
                record.path = path;
                record.createTime = record.modifiedTime = DateTimeUtils.DateTimeFrom2001(date);
            }
        }

        internal static MediaType ViberMediaType(string type)
        {
            type = (type ?? string.Empty).ToLowerInvariant();
            return type.Contains("video") ? MediaType.Video : (type.Contains("voice") || type.Contains("audio") ? MediaType.Audio : (type.Contains("picture") || type.Contains("image") || type.Contains("sticker") ? MediaType.Image : MediaType.Text));
        }

        internal class DBCall
        {
            public int id;
            public string number;
            public double date;
            public double duration;
            public string calltype;

            internal void Fill(BaseViberCallLog record)
            {
                string type = (calltype ?? string.Empty).ToLowerInvariant();
                record.id = id;
                record.number = number;
                record.time = DateTimeUtils.DateTimeFrom2001(date);
                record.duration = TimeSpan.FromSeconds(duration);
                record.calltype = type.Contains("missed") ? CallType.Missed : (type.Contains("outgoing") ? CallType.Outgoing : CallType.Incoming);
                record.extcalltype = ExtCallType.NotInContact;
            }
        }

        private string dbPath;
        private SqliteHelper helper;
        private IIOSBackupStorage storage;

        public ViberDB(IIOSBackupStorage storage, bool needCreate)
            : this(storage, storage.GetBackupFile(FileId).FullName, string.Empty, needCreate)
        {
        }

        public ViberDB(IIOSBackupStorage storage, string dbPath, string password, bool needCreate)
        {
            this.dbPath = dbPath;
            this.storage = storage;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public string DBPath
        {
            get { return dbPath; }
        }

        public int GetChatCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZCONVERSATION");
        }

        public int GetMsgCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZVIBERMESSAGE");
        }

        public int GetCalllogCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZRECENT");
        }

        public IEnumerable<BaseViberChatRecord> GetThreads()
        {
            List<BaseViberChatRecord> threads = new List<BaseViberChatRecord>();
            foreach (DBChat db in helper.ExecuteDataList<DBChat>("select c.Z_PK as id, coalesce((select max(cast(ZDATE as real)) from ZVIBERMESSAGE where ZCONVERSATION = c.Z_PK), cast(c.ZDATE as real)) as date, (select ZTEXT from ZVIBERMESSAGE where ZCONVERSATION = c.Z_PK order by ZDATE desc limit 1) as snippet from ZCONVERSATION c order by date desc"))
            {
                BaseViberChatRecord record = new BaseViberChatRecord();
                record.id = db.id;
                record.time = DateTimeUtils.DateTimeFrom2001(db.date);
                record.snippet = db.snippet;
                foreach (DBMessage row in helper.ExecuteDataList<DBMessage>("select distinct p.ZPHONE as number from ZVIBERMESSAGE v join ZPHONENUMBER p on v.ZPHONENUMINDEX = p.ZMEMBER where v.ZCONVERSATION = @id and p.ZPHONE is not null", new SQLiteParameter("@id", db.id)))
                {
                    record.numberInfos.CheckAdd(row.number);
                }
                threads.Add(record);
            }
            return threads;
        }

        public IEnumerable<BaseViberMessageRecord> GetItems(IViberThread thread)
        {
            List<BaseViberMessageRecord> items = new List<BaseViberMessageRecord>();
            foreach (DBMessage db in helper.ExecuteDataList<DBMessage>("select v.Z_PK as id, (select ZPHONE from ZPHONENUMBER where ZMEMBER = v.ZPHONENUMINDEX order by Z_PK limit 1) as number, v.ZTEXT as text, cast(v.ZDATE as real) as date, v.ZSTATE as state, v.ZATTACHMENT as attachmentid from ZVIBERMESSAGE v where v.ZCONVERSATION = @id order by v.ZDATE", new SQLiteParameter("@id", thread.Id)))
            {
                BaseViberMessageRecord record = new BaseViberMessageRecord();
                db.Fill(record);
                items.Add(record);
            }
            return items;
        }

        public IEnumerable<BaseViberAttachmentRecord> GetAttachments(IMsgItem item)
        {
            List<BaseViberAttachmentRecord> attachments = new List<BaseViberAttachmentRecord>();
            foreach (DBAttachment db in helper.ExecuteDataList<DBAttachment>("select Z_PK as id, ZNAME as name, ZTYPE as type, ZPATH as path, cast(ZDATE as real) as date from ZATTACHMENT where ZMESSAGE = @id or Z_PK = (select ZATTACHMENT from ZVIBERMESSAGE where Z_PK = @id) order by Z_PK", new SQLiteParameter("@id", item.Id)))
            {
                BaseViberAttachmentRecord record = new BaseViberAttachmentRecord();
                db.Fill(record);
                IFileInfo file = storage.GetBackupFile(BackupService.GetBackupFileId("AppDomain-com.viber", "Documents/Attachments/" + db.name));
                record.localPath = file.Exists ? file.FullName : null;
                attachments.Add(record);
            }
            return attachments;
        }

        public IEnumerable<BaseViberCallLog> GetCallLogs()
        {
            List<BaseViberCallLog> calls = new List<BaseViberCallLog>();
            foreach (DBCall db in helper.ExecuteDataList<DBCall>("select r.Z_PK as id, l.ZPHONENUMBER as number, cast(r.ZDATE as real) as date, cast(r.ZDURATION as real) as duration, r.ZCALLTYPE as calltype from ZRECENT r left join ZRECENTSLINE l on r.ZRECENTSLINE = l.Z_PK order by r.ZDATE"))
            {
                BaseViberCallLog record = new BaseViberCallLog();
                db.Fill(record);
                calls.Add(record);
            }
            return calls;
        }

        public int ClearAll()
        {
            return helper.ExecuteIntScalar("delete from ZATTACHMENT; delete from ZVIBERMESSAGE; delete from ZCONVERSATION; select total_changes()");
        }

        public int UpdateCallItem(ICallItem item)
        {
            if (item.ItemState == DataItemState.Deleted)
            {
                return helper.ExecuteIntScalar("delete from ZRECENT where Z_PK = @id; select changes()", new SQLiteParameter("@id", item.Id));
            }
            return helper.ExecuteIntScalar("update ZRECENT set ZDATE = @date, ZDURATION = @duration where Z_PK = @id; select changes()", new SQLiteParameter("@id", item.Id), new SQLiteParameter("@date", DateTimeUtils.ToEpoch2001(item.Time)), new SQLiteParameter("@duration", item.Duration.TotalSeconds));
        }

        public int UpdateItem(IViberThread thread)
        {
            if (((IDataItem)thread).ItemState == DataItemState.Deleted)
            {
                return helper.ExecuteIntScalar("delete from ZVIBERMESSAGE where ZCONVERSATION = @id; delete from ZCONVERSATION where Z_PK = @id; select changes()", new SQLiteParameter("@id", thread.Id));
            }
            return helper.ExecuteIntScalar("update ZCONVERSATION set ZDATE = @date where Z_PK = @id; select changes()", new SQLiteParameter("@id", thread.Id), new SQLiteParameter("@date", DateTimeUtils.ToEpoch2001(thread.Time)));
        }
    }
}
