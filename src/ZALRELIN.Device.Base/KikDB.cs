using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.iCloudBackup;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    public class BaseKikChatRecord : BaseMsgThreadRecord
    {
    }

    public class BaseKikMessageRecord : BaseMsgItemRecord
    {
        /// <summary>Kik's ZTYPE: 1 received, 2 sent, 3/4 group.</summary>
        public int type;
    }

    public class BaseKikMsgAttachmentRecord : BaseAttachmentRecord
    {
    }

    public class BaseKikAttachment<TRecord> : BaseLocalAttachment<TRecord> where TRecord : BaseAttachmentRecord, new()
    {
        public BaseKikAttachment()
        {
        }

        public BaseKikAttachment(TRecord record)
            : base(record)
        {
        }
    }

    public interface IKikAccount
    {
        string UserName { get; }
        string Email { get; }
        string PhoneNumber { get; }
        string FirstName { get; }
        string LastName { get; }
        string FullName { get; }
        DateTime LoginTime { get; }
    }

    public interface IKikThread : IMsgThread
    {
        int Id { get; }
    }

    public interface IKikMsgItem : IMsgItem2
    {
    }

    public interface IKikAttachment : IAttachment2
    {
    }

    public interface IKikThreadList : IMsgThreadList
    {
        IKikThread Find(int id);
    }

    public interface IKikMsgItemList : IMsgItemList
    {
        IKikMsgItem Find(int id);
    }

    public interface IKikAttachmentList : IAttachmentList
    {
    }

    public interface IKikManager : IMsgResManager
    {
        IKikAccount Account { get; }
    }

    /// <summary>
    /// Kik's kik.sqlite (Core Data) in AppDomainGroup-group.com.kik.chat cores/private/&lt;id&gt;/ (older versions:
    /// AppDomain-com.kik.chat Documents/): ZKIKCHAT, ZKIKMESSAGE, ZKIKUSER, ZKIKATTACHMENT; the attachment files are
    /// attachments/&lt;ZCONTENT&gt; beside the database. The account is in Library/Preferences/com.kik.chat.plist.
    /// </summary>
    public sealed class KikDB : IDisposable
    {
        public const string GroupDomain = "AppDomainGroup-group.com.kik.chat";
        public const string AppDomain = "AppDomain-com.kik.chat";

        internal class DBRow
        {
            public int id;
            public string number;
            public string name;
            public string text;
            public double date;
            public int type;
        }

        private IIOSBackupStorage storage;
        private string domain;
        private string dbDir;
        private string dbPath;
        private SqliteHelper helper;

        public KikDB(IIOSBackupStorage storage, bool needCreate)
        {
            this.storage = storage;
            BackupSearchRole role = new BackupSearchRole(null, MbdbFileType.File, "kik.sqlite", null);
            role.PathMatchType = BackupPathMatchType.EndsWith;
            foreach (MBFileRecord file in ((BackupDirectoryInfo)storage).ManifestDB.SearchItems(role))
            {
                if ((file.Domain == GroupDomain || file.Domain == AppDomain) && Path.GetFileName(file.Path) == "kik.sqlite")
                {
                    domain = file.Domain;
                    dbDir = file.Path.Substring(0, file.Path.Length - 10);
                    dbPath = storage.GetBackupFile(file.FileId).FullName;
                }
            }
            helper = new SqliteHelper(dbPath ?? string.Empty, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public bool Exists
        {
            get { return dbPath != null && File.Exists(dbPath); }
        }

        public string DBPath
        {
            get { return dbPath; }
        }

        /// <summary>The account from Library/Preferences/com.kik.chat.plist (keys kik.user.*).</summary>
        internal void FillAccount(iOSKikAccount account)
        {
            string path = storage.GetBackupFile(BackupService.GetBackupFileId(AppDomain, "Library/Preferences/com.kik.chat.plist")).FullName;
            if (File.Exists(path))
            {
                NSDictionary prefs = NSDictionary.FromFile(path);
                account.UserName = prefs.TryGetString("kik.user.username");
                account.Email = prefs.TryGetString("kik.user.email");
                account.PhoneNumber = prefs.TryGetString("kik.user.phone");
                account.FirstName = prefs.TryGetString("kik.user.firstname");
                account.LastName = prefs.TryGetString("kik.user.lastname");
                account.LoginTime = prefs.TryGetValue("kik.user.logintime", DateTime.MinValue);
            }
        }

        public int GetMsgCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZKIKMESSAGE");
        }

        /// <summary>The chats, the newest first; a chat's number is its user's ZUSERNAME (name ZDISPLAYNAME).</summary>
        public IEnumerable<BaseKikChatRecord> GetThreads()
        {
            List<BaseKikChatRecord> threads = new List<BaseKikChatRecord>();
            foreach (DBRow db in helper.ExecuteDataList<DBRow>("select c.Z_PK as id, u.ZUSERNAME as number, u.ZDISPLAYNAME as name, (select ZBODY from ZKIKMESSAGE where ZCHAT = c.Z_PK order by ZTIMESTAMP desc limit 1) as text, (select max(cast(ZTIMESTAMP as real)) from ZKIKMESSAGE where ZCHAT = c.Z_PK) as date from ZKIKCHAT c left join ZKIKUSER u on c.ZUSER = u.Z_PK order by date desc"))
            {
                BaseKikChatRecord record = new BaseKikChatRecord();
                record.id = db.id;
                record.time = DateTimeUtils.DateTimeFrom2001(db.date);
                record.snippet = db.text;
                record.numbers = db.number == null ? new string[0] : new string[] { db.number };
                foreach (IMsgNumber number in record.numberInfos)
                {
                    number.ContactName = db.name;
                }
                threads.Add(record);
            }
            return threads;
        }

        /// <summary>The chat's messages by time; the number is the sender's ZUSERNAME (sent ones: the account's).</summary>
        public IEnumerable<BaseKikMessageRecord> GetItems(IKikThread thread, string accountName)
        {
            List<BaseKikMessageRecord> items = new List<BaseKikMessageRecord>();
            foreach (DBRow db in helper.ExecuteDataList<DBRow>("select m.Z_PK as id, u.ZUSERNAME as number, m.ZBODY as text, cast(m.ZTIMESTAMP as real) as date, m.ZTYPE as type from ZKIKMESSAGE m left join ZKIKUSER u on m.ZUSER = u.Z_PK where m.ZCHAT = @id order by m.ZTIMESTAMP", new SQLiteParameter("@id", thread.Id)))
            {
                BaseKikMessageRecord record = new BaseKikMessageRecord();
                record.id = db.id;
                record.number = db.type == 2 ? accountName : db.number;
                record.text = db.text;
                record.time = DateTimeUtils.DateTimeFrom2001(db.date);
                record.type = db.type;
                items.Add(record);
            }
            return items;
        }

        /// <summary>The message's attachments; the file (named by ZCONTENT, no extension) is typed by its first bytes.</summary>
        public IEnumerable<BaseKikMsgAttachmentRecord> GetAttachments(IMsgItem item)
        {
            List<BaseKikMsgAttachmentRecord> attachments = new List<BaseKikMsgAttachmentRecord>();
            foreach (DBRow db in helper.ExecuteDataList<DBRow>("select Z_PK as id, ZCONTENT as name from ZKIKATTACHMENT where ZMESSAGE = @id order by Z_PK", new SQLiteParameter("@id", item.Id)))
            {
                string path = dbDir + "attachments/" + db.name;
                string localPath = storage.GetBackupFile(BackupService.GetBackupFileId(domain, path)).FullName;
                byte[] head = new byte[12];
                if (File.Exists(localPath))
                {
                    using (Stream stream = File.OpenRead(localPath))
                    {
                        stream.Read(head, 0, head.Length);
                    }
                }
                string ext = head[0] == 0xFF && head[1] == 0xD8 ? "jpg" : (head[0] == 0x89 && head[1] == 'P' ? "png" : (head[4] == 'f' && head[5] == 't' ? "mp4" : null));
                BaseKikMsgAttachmentRecord record = new BaseKikMsgAttachmentRecord();
                record.From(db.name, db.name, MimeTypes.MimeTypeByExtension(ext), ext == null ? MediaType.Text : (ext == "mp4" ? MediaType.Video : MediaType.Image));
                record.id = db.id;
                record.path = path;
                record.localPath = File.Exists(localPath) ? localPath : null;
                attachments.Add(record);
            }
            return attachments;
        }

        public int ClearAll()
        {
            return helper.ExecuteIntScalar("delete from ZKIKATTACHMENT; delete from ZKIKMESSAGE; delete from ZKIKCHAT; select total_changes()");
        }

        /// <summary>Deletes a deleted chat with its messages; otherwise 1 when the chat is there.</summary>
        public int UpdateThread(IKikThread thread)
        {
            if (((IDataItem)thread).ItemState == DataItemState.Deleted)
            {
                return helper.ExecuteIntScalar("delete from ZKIKATTACHMENT where ZMESSAGE in (select Z_PK from ZKIKMESSAGE where ZCHAT = @id); delete from ZKIKMESSAGE where ZCHAT = @id; delete from ZKIKCHAT where Z_PK = @id; select changes()", new SQLiteParameter("@id", thread.Id));
            }
            return helper.ExecuteIntScalar("select count(*) from ZKIKCHAT where Z_PK = @id", new SQLiteParameter("@id", thread.Id));
        }
    }
}
