using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Device.iCloudBackup;
using ZALRELIN.Device.IOS.Protocols;
using PL = Claunia.PropertyList;

namespace ZALRELIN.Device.Base
{
    /// <summary>WeChat's Friend.Type value.</summary>
    public enum WechatContactType
    {
    }

    public class BaseWeChatChatRecord : BaseMsgThreadRecord
    {
        /// <summary>The chat's user name (UsrName; xxx@chatroom for groups).</summary>
        public new string id;
        public int unreadcount;
        public string strres;
        public byte[] byres;
        public string[] chatImage;
    }

    public class BaseWeChatMsgRecord : BaseMsgItemRecord
    {
        public int tableid;
        public int localid;
        public long serverid;
    }

    public class BaseWeChatAttachmentRecord : BaseAttachmentRecord
    {
    }

    public class BaseWeChatContactRecord : DataRecord
    {
        public int id;
        public string name;
        public string alias;
        public string description;
        public WechatContactType type;
        public string[] headimages;
        public string wechatid;
        public string username;
        public int flag;
        public string encodename;
    }

    public class WeChatAccountRecord : DataRecord
    {
        public string id;
        public string name;
        public string number;
    }

    public interface IWeChatAccount
    {
        string Id { get; }
        string PhoneNumber { get; }
        string Name { get; }
        string HeadImage { get; }
    }

    public interface IWeChatThread : IMsgThread
    {
        string Id { get; }
        string[] HeadImage { get; }
        int UnReadCount { get; }
    }

    public interface IWeChatMsgItem : IMsgItem2
    {
        string ThreadId { get; }
        int TableId { get; }
        long ServerId { get; }
    }

    public interface IWeChatAttachment : IAttachment2
    {
        string PreviewPath { get; set; }
    }

    public interface IWeChatThreadList : IMsgThreadList
    {
        IWeChatThread Find(string chatid);
    }

    public interface IWeChatMsgItemList : IMsgItemList
    {
        IWeChatMsgItem Find(long servierid);
    }

    public interface IWeChatAttachmentList : IAttachmentList
    {
    }

    public interface IWeChatContactItem
    {
        string WeChatId { get; }
        string UserName { get; }
        WechatContactType Type { get; }
        int CertificationFlag { get; }
        string EncodeUserName { get; }
        string[] HeadImages { get; }
        string Alias { get; }
        string Description { get; }
    }

    public interface IWeChatContactItemList
    {
        IWeChatContactItem Find(string userName);
        IWeChatContactItem Add(string wechatid, string userName, WechatContactType type, int flag, string encodename);
    }

    public interface IWeChatManager : IMsgResManager
    {
        IWeChatContactItemList Contacts { get; }
    }

    public interface IWeChatMsgDB
    {
        int ClearAll();
        int UpdateThread(IWeChatThread thread);
    }

    /// <summary>
    /// WeChat (AppDomain-com.tencent.xin): per account Documents/&lt;md5 of user name&gt;/DB/MM.sqlite with one table
    /// Chat_&lt;md5 of the chat's user name&gt; per chat and the Friend/Friend_Ext contacts; the account's settings in
    /// Documents/&lt;md5&gt;/mmsetting.archive (keyed archive: UsrName, NickName, BindMobile); media beside the DB in
    /// Img|Audio|Video/&lt;md5 of chat&gt;/&lt;MesLocalID&gt;.pic|.aud|.mp4.
    /// </summary>
    public sealed class WeChatMsgDB : IWeChatMsgDB, IDisposable
    {
        public const string Domain = "AppDomain-com.tencent.xin";

        internal class DBFriend
        {
            public int id;
            public string username;
            public string nickname;
            public string remark;
            public int type;
            public int flag;
            public string encodename;
            public string ext;
        }

        internal class DBMessage
        {
            public int localid;
            public long serverid;
            public long time;
            public string text;
            public int des;
        }

        private static readonly string[][] media =
        {
            new string[] { "Img", ".pic", ".pic_thum", "jpg" },
            new string[] { "Audio", ".aud", null, "amr" },
            new string[] { "Video", ".mp4", ".video_thum", "mp4" }
        };

        private IIOSBackupStorage storage;
        private string accountDir;
        private string dbPath;
        private SqliteHelper helper;
        private WeChatAccountRecord account;
        private List<string> tables;

        public WeChatMsgDB(IIOSBackupStorage storage, bool needCreate)
        {
            this.storage = storage;
            DateTime newest = DateTime.MinValue;
            BackupSearchRole role = new BackupSearchRole(Domain, MbdbFileType.File, "/DB/MM.sqlite", null);
            role.PathMatchType = BackupPathMatchType.EndsWith;
            foreach (MBFileRecord file in ((BackupDirectoryInfo)storage).ManifestDB.SearchItems(role))
            {
                string[] parts = file.Path.Split('/');
                if (parts.Length == 4 && parts[0] == "Documents" && parts[1].Length == 32 && (accountDir == null || file.TimeModified > newest))
                {
                    accountDir = "Documents/" + parts[1];
                    newest = file.TimeModified;
                }
            }
            dbPath = GetFile(accountDir + "/DB/MM.sqlite");
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public bool Exists
        {
            get { return accountDir != null && File.Exists(dbPath); }
        }

        public string MsgDBPath
        {
            get { return dbPath; }
        }

        /// <summary>Documents/&lt;md5 of the account's user name&gt;.</summary>
        public string AccountDir
        {
            get { return accountDir; }
        }

        private string GetFile(string relativePath)
        {
            return storage.GetBackupFile(BackupService.GetBackupFileId(Domain, relativePath ?? string.Empty)).FullName;
        }

        internal static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        private List<string> GetChatTables()
        {
            if (tables != null)
            {
                return tables;
            }
            tables = new List<string>();
            foreach (DBFriend table in helper.ExecuteDataList<DBFriend>("select name as username from sqlite_master where type = 'table' and name like 'Chat\\_%' escape '\\'"))
            {
                tables.Add(table.username);
            }
            return tables;
        }

        /// <summary>The md5 that names a chat's table and media folders (a chat not in Friend has the md5 as its id).</summary>
        private string ChatHash(string id)
        {
            return GetChatTables().Contains("Chat_" + id) ? id : Md5(id);
        }

        public int GetMsgCount()
        {
            int count = 0;
            foreach (string table in GetChatTables())
            {
                count += helper.ExecuteIntScalar("select count(*) from " + table);
            }
            return count;
        }

        /// <summary>The account from mmsetting.archive (an NSKeyedArchiver plist).</summary>
        public WeChatAccountRecord GetAccount()
        {
            if (account == null)
            {
                account = new WeChatAccountRecord();
                string path = GetFile(accountDir + "/mmsetting.archive");
                if (File.Exists(path))
                {
                    PL.NSDictionary archive = (PL.NSDictionary)PL.PropertyListParser.Parse(path);
                    PL.NSArray objects = (PL.NSArray)archive["$objects"];
                    PL.NSDictionary root = (PL.NSDictionary)objects[ArchiveIndex(((PL.NSDictionary)archive["$top"])["root"])];
                    account.id = ArchiveString(objects, root, "UsrName");
                    account.name = ArchiveString(objects, root, "NickName");
                    account.number = ArchiveString(objects, root, "BindMobile");
                }
            }
            return account;
        }

        private static int ArchiveIndex(PL.NSObject uid)
        {
            PL.NSDictionary dict = uid as PL.NSDictionary;
            if (dict != null)
            {
                return ((PL.NSNumber)dict["CF$UID"]).ToInt();
            }
            int index = 0;
            foreach (byte b in ((PL.UID)uid).Bytes)
            {
                index = (index << 8) | b;
            }
            return index;
        }

        private static string ArchiveString(PL.NSArray objects, PL.NSDictionary root, string key)
        {
            return root.ContainsKey(key) ? objects[ArchiveIndex(root[key])].ToString() : null;
        }

        private Dictionary<string, DBFriend> GetFriends()
        {
            Dictionary<string, DBFriend> friends = new Dictionary<string, DBFriend>();
            foreach (DBFriend friend in helper.ExecuteDataList<DBFriend>("select f.rowid as id, f.UsrName as username, f.NickName as nickname, f.ConRemark as remark, f.Type as type, f.certificationFlag as flag, f.encodeUserName as encodename, e.ConStrRes2 as ext from Friend f left join Friend_Ext e on e.UsrName = f.UsrName"))
            {
                friends[Md5(friend.username)] = friend;
            }
            return friends;
        }

        /// <summary>The head image URLs in Friend_Ext.ConStrRes2.</summary>
        private static string[] HeadImages(string ext)
        {
            List<string> urls = new List<string>();
            foreach (Match match in Regex.Matches(ext ?? string.Empty, "<HeadImg(?:HD)?Url>([^<]+)</"))
            {
                urls.Add(match.Groups[1].Value);
            }
            return urls.ToArray();
        }

        public IEnumerable<BaseWeChatContactRecord> GetContacts()
        {
            List<BaseWeChatContactRecord> contacts = new List<BaseWeChatContactRecord>();
            foreach (DBFriend friend in GetFriends().Values)
            {
                BaseWeChatContactRecord record = new BaseWeChatContactRecord();
                record.id = friend.id;
                record.wechatid = record.username = friend.username;
                record.name = friend.nickname;
                record.alias = friend.remark;
                record.type = (WechatContactType)friend.type;
                record.flag = friend.flag;
                record.encodename = friend.encodename;
                record.headimages = HeadImages(friend.ext);
                contacts.Add(record);
            }
            return contacts;
        }

        /// <summary>One chat per Chat_ table, the newest first; the user name from the Friend whose md5 names the table.</summary>
        public IEnumerable<BaseWeChatChatRecord> GetThreads()
        {
            Dictionary<string, DBFriend> friends = GetFriends();
            List<BaseWeChatChatRecord> threads = new List<BaseWeChatChatRecord>();
            foreach (string table in GetChatTables())
            {
                DBFriend friend;
                friends.TryGetValue(table.Substring(5), out friend);
                BaseWeChatChatRecord record = new BaseWeChatChatRecord();
                record.id = friend != null ? friend.username : table.Substring(5);
                record.numbers = new string[] { record.id };
                if (friend != null)
                {
                    foreach (IMsgNumber number in record.numberInfos)
                    {
                        number.ContactName = string.IsNullOrEmpty(friend.remark) ? friend.nickname : friend.remark;
                    }
                    record.chatImage = HeadImages(friend.ext);
                }
                foreach (DBMessage last in helper.ExecuteDataList<DBMessage>("select CreateTime as time, Message as text from " + table + " order by CreateTime desc limit 1"))
                {
                    record.time = DateTimeUtils.DateTimeFrom1970(last.time);
                    record.snippet = last.text;
                }
                threads.Add(record);
            }
            threads.Sort(delegate(BaseWeChatChatRecord x, BaseWeChatChatRecord y) { return y.time.CompareTo(x.time); });
            return threads;
        }

        /// <summary>
        /// The chat's messages by time. Des 0 = sent by the account; in a group (@chatroom) a received message starts with "sender:\n".
        /// </summary>
        public IEnumerable<BaseWeChatMsgRecord> GetItems(IWeChatThread thread)
        {
            List<BaseWeChatMsgRecord> items = new List<BaseWeChatMsgRecord>();
            string table = "Chat_" + ChatHash(thread.Id);
            foreach (DBMessage db in helper.ExecuteDataList<DBMessage>("select MesLocalID as localid, MesSvrID as serverid, CreateTime as time, Message as text, Des as des from " + table + " order by CreateTime, MesLocalID"))
            {
                BaseWeChatMsgRecord record = new BaseWeChatMsgRecord();
                record.id = record.localid = db.localid;
                record.serverid = db.serverid;
                record.time = DateTimeUtils.DateTimeFrom1970(db.time);
                record.text = db.text;
                record.number = db.des == 0 ? GetAccount().id : thread.Id;
                int colon = (db.text ?? string.Empty).IndexOf(":\n");
                if (db.des != 0 && thread.Id.EndsWith("@chatroom") && colon > 0)
                {
                    record.number = db.text.Substring(0, colon);
                    record.text = db.text.Substring(colon + 2);
                }
                items.Add(record);
            }
            return items;
        }

        /// <summary>The image, voice or video file of a message (with its thumbnail as preview) when the backup has it.</summary>
        public IEnumerable<BaseWeChatAttachmentRecord> GetAttachments(IWeChatMsgItem item)
        {
            List<BaseWeChatAttachmentRecord> attachments = new List<BaseWeChatAttachmentRecord>();
            string chat = ChatHash(item.ThreadId);
            foreach (string[] kind in media)
            {
                string name = item.Id + kind[1];
                string path = accountDir + "/" + kind[0] + "/" + chat + "/" + name;
                string localPath = GetFile(path);
                if (File.Exists(localPath))
                {
                    BaseWeChatAttachmentRecord record = new BaseWeChatAttachmentRecord();
                    record.From(name, name, MimeTypes.MimeTypeByExtension(kind[3]), kind[0] == "Img" ? MediaType.Image : (kind[0] == "Audio" ? MediaType.Audio : MediaType.Video));
                    record.id = item.Id;
                    record.path = path;
                    record.localPath = localPath;
                    record.fileSize = new FileInfo(localPath).Length;
                    record.previewPath = kind[2] == null ? null : GetFile(path.Substring(0, path.Length - kind[1].Length) + kind[2]);
                    attachments.Add(record);
                }
            }
            return attachments;
        }

        public int ClearAll()
        {
            int count = 0;
            foreach (string table in GetChatTables())
            {
                count += helper.ExecuteIntScalar("delete from " + table + "; select changes()");
            }
            return count;
        }

        /// <summary>A deleted chat loses its messages; otherwise 1 when the chat's table is there.</summary>
        public int UpdateThread(IWeChatThread thread)
        {
            string table = "Chat_" + ChatHash(thread.Id);
            if (((IDataItem)thread).ItemState == DataItemState.Deleted)
            {
                return helper.ExecuteIntScalar("delete from " + table + "; select 1");
            }
            return helper.ExecuteIntScalar("select count(*) from sqlite_master where type = 'table' and name = @name", new SQLiteParameter("@name", table));
        }
    }
}
