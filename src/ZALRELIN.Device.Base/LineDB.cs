using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    public class BaseLineChatRecord : BaseMsgThreadRecord
    {
        public string mid;
    }

    public class BaseLineMessageRecord : BaseMsgItemRecord
    {
    }

    public class BaseLineAttachmentRecord : BaseAttachmentRecord
    {
        public string attachmentId;
    }

    public interface ILineThread : IMsgThread
    {
        int Id { get; }
    }

    public interface ILineMsgItem : IMsgItem2
    {
    }

    public interface ILineAttachment : IAttachment2
    {
    }

    public interface ILineThreadList : IMsgThreadList
    {
        ILineThread Find(int id);
    }

    public interface ILineMsgItemList : IMsgItemList
    {
        ILineMsgItem Find(int id);
    }

    public interface ILineManager : IMsgResManager
    {
    }

    /// <summary>
    /// Line.sqlite of the signed-in account (Core Data): ZCHAT, ZMESSAGE, ZUSER.
    /// </summary>
    public sealed class LineDB : IDisposable
    {
        public const string Domain = "AppDomainGroup-group.com.linecorp.line";
        public const string PlistFileId = "57d414db0dcad3bdb4b651f0684b483343854064";

        internal class DBChat
        {
            public int id;
            public string mid;
            public double date;
            public string snippet;
        }

        internal class DBMessage
        {
            public int id;
            public string number;
            public string text;
            public double date;
            public string serverid;
            public int contenttype;
            public string chatmid;
        }

        private IIOSBackupStorage storage;
        private string accountMid;
        private string dbPath;
        private SqliteHelper helper;

        public LineDB(IIOSBackupStorage storage, bool needCreate)
            : this(storage, null, needCreate)
        {
        }

        /// <summary>dbPath null: the Line.sqlite of the account whose mid is in the app group's plist.</summary>
        public LineDB(IIOSBackupStorage storage, string dbPath, bool needCreate)
        {
            this.storage = storage;
            accountMid = GetAccountMid(storage);
            this.dbPath = dbPath ?? (string.IsNullOrEmpty(accountMid) ? string.Empty : storage.GetBackupFile(BackupService.GetBackupFileId(Domain, AccountFolder(accountMid) + "/Messages/Line.sqlite")).FullName);
            helper = new SqliteHelper(this.dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        internal static string GetAccountMid(IIOSBackupStorage storage)
        {
            IFileInfo plist = storage.GetBackupFile(PlistFileId);
            NSDictionary dict = plist.Exists ? NSDictionary.FromFile(plist.FullName) : null;
            return dict == null ? null : dict.TryGetString("mid");
        }

        private static string AccountFolder(string mid)
        {
            return "Library/Application Support/PrivateStore/P_" + mid;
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
            return helper.ExecuteIntScalar("select count(*) from ZCHAT");
        }

        public int GetMsgCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZMESSAGE");
        }

        public IEnumerable<BaseLineChatRecord> GetThreads()
        {
            List<BaseLineChatRecord> threads = new List<BaseLineChatRecord>();
            foreach (DBChat db in helper.ExecuteDataList<DBChat>("select c.Z_PK as id, c.ZMID as mid, coalesce((select max(cast(ZTIMESTAMP as real)) from ZMESSAGE where ZCHAT = c.Z_PK), cast(c.ZLASTUPDATED as real)) as date, (select ZTEXT from ZMESSAGE where ZCHAT = c.Z_PK order by cast(ZTIMESTAMP as real) desc limit 1) as snippet from ZCHAT c order by date desc"))
            {
                BaseLineChatRecord record = new BaseLineChatRecord();
                record.id = db.id;
                record.mid = db.mid;
                record.numbers = db.mid == null ? new string[0] : new string[] { db.mid };
                record.time = DateTimeUtils.DateTimeFrom1970(db.date / 1000);
                record.snippet = db.snippet;
                threads.Add(record);
            }
            return threads;
        }

        public IEnumerable<BaseLineMessageRecord> GetItems(ILineThread thread)
        {
            List<BaseLineMessageRecord> items = new List<BaseLineMessageRecord>();
            foreach (DBMessage db in helper.ExecuteDataList<DBMessage>("select m.Z_PK as id, u.ZMID as number, m.ZTEXT as text, cast(m.ZTIMESTAMP as real) as date from ZMESSAGE m left join ZUSER u on m.ZSENDER = u.Z_PK where m.ZCHAT = @id order by date", new SQLiteParameter("@id", thread.Id)))
            {
                BaseLineMessageRecord record = new BaseLineMessageRecord();
                record.id = db.id;
                record.number = db.number;
                record.text = db.text;
                record.time = DateTimeUtils.DateTimeFrom1970(db.date / 1000);
                items.Add(record);
            }
            return items;
        }

        /// <summary>
        /// The file of an image (1), video (2), voice (3) or file (14) message: Message Attachments/&lt;chat mid&gt;/&lt;message id&gt; in the account's folder.
        /// </summary>
        public IEnumerable<BaseLineAttachmentRecord> GetAttachments(IMsgItem item)
        {
            List<BaseLineAttachmentRecord> attachments = new List<BaseLineAttachmentRecord>();
            foreach (DBMessage db in helper.ExecuteDataList<DBMessage>("select m.Z_PK as id, m.ZID as serverid, m.ZCONTENTTYPE as contenttype, c.ZMID as chatmid from ZMESSAGE m left join ZCHAT c on m.ZCHAT = c.Z_PK where m.Z_PK = @id and m.ZCONTENTTYPE in (1, 2, 3, 14)", new SQLiteParameter("@id", item.Id)))
            {
                BaseLineAttachmentRecord record = new BaseLineAttachmentRecord();
                MediaType type = db.contenttype == 1 ? MediaType.Image : (db.contenttype == 2 ? MediaType.Video : (db.contenttype == 3 ? MediaType.Audio : MediaType.Text));
                record.From(db.serverid, db.serverid, null, type);
                record.id = db.id;
                record.attachmentId = db.serverid;
                record.path = AccountFolder(accountMid) + "/Message Attachments/" + db.chatmid + "/" + db.serverid;
                IFileInfo file = storage.GetBackupFile(BackupService.GetBackupFileId(Domain, record.path));
                record.localPath = file.Exists ? file.FullName : null;
                attachments.Add(record);
            }
            return attachments;
        }

        public int ClearAll()
        {
            return helper.ExecuteIntScalar("delete from ZMESSAGE; delete from ZCHAT; select total_changes()");
        }

        public int UpdateItem(ILineThread thread)
        {
            if (((IDataItem)thread).ItemState == DataItemState.Deleted)
            {
                return helper.ExecuteIntScalar("delete from ZMESSAGE where ZCHAT = @id; delete from ZCHAT where Z_PK = @id; select changes()", new SQLiteParameter("@id", thread.Id));
            }
            return helper.ExecuteIntScalar("update ZCHAT set ZLASTUPDATED = @date where Z_PK = @id; select changes()", new SQLiteParameter("@id", thread.Id), new SQLiteParameter("@date", (long)(thread.Time.ToEpoch1970() * 1000)));
        }
    }
}
