using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public enum BookmarkType
    {
        Bookmark = 0,
        Folder = 1
    }

    public interface IBrowserMarkManager
    {
        IBookmarkList Bookmarks { get; }
    }

    public interface IBookmarkList
    {
    }

    public interface IBookmark
    {
    }

    public class BaseBookmarkRecord : DataRecord
    {
        public int id;
        public string title;
        public string url;
        public int parentid;
        public BookmarkType type;
    }

    public class BaseIOSBookmarkRecord : BaseBookmarkRecord
    {
    }

    /// <summary>
    /// 收藏基类
    /// </summary>
    public abstract class BaseBookmark<TRecord> : DataItem<TRecord>
        where TRecord : BaseBookmarkRecord, new()
    {
        protected BaseBookmark()
        {
        }

        protected BaseBookmark(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.title; }
        }

        public string Url
        {
            get { return Record.url; }
        }

        public int ParentId
        {
            get { return Record.parentid; }
        }

        public BookmarkType Type
        {
            get { return Record.type; }
        }
    }

    public interface IBookmarkDB : IDisposable
    {
        IEnumerable<BaseIOSBookmarkRecord> GetItems();
    }

    /// <summary>
    /// Safari Bookmarks.db: the root (id 0) holds the folders and bookmarks.
    /// </summary>
    public sealed class BookmarkDB : IBookmarkDB
    {
        const string BookmarksSql = "select id, title, url, parent as parentid, type from bookmarks where parent is not null order by parent, order_index";

        private string dbPath;
        private SqliteHelper helper;

        public BookmarkDB(IIOSBackupStorage backupInfo, bool needCheckCreateDB)
            : this(backupInfo.GetBackupFile("d1f062e2da26192a6625d968274bfda8d07821e4").FullName, null, needCheckCreateDB)
        {
        }

        public BookmarkDB(string dbPath, Version iOSVersion, bool needCheckCreateDB)
        {
            this.dbPath = dbPath;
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

        public int GetBookmarksCount()
        {
            return helper.ExecuteIntScalar("select count(*) from bookmarks where type = 0");
        }

        public IEnumerable<BaseIOSBookmarkRecord> GetItems()
        {
            return helper.ExecuteDataList<BaseIOSBookmarkRecord>(BookmarksSql);
        }
    }
}
