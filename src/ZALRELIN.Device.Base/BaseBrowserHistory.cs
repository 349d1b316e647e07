using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    public interface IBrowserHistoryManager
    {
        IBrowserHistoryList Histories { get; }
    }

    public interface IBrowserHistoryList
    {
    }

    public interface IBrowserHistory
    {
    }

    public class BaseBrowserHistoryRecord : DataRecord
    {
        public int id;
        public string title;
        public string url;
        public DateTime visittime;
        public int visitcount;
    }

    /// <summary>
    /// 浏览器历史项基类
    /// </summary>
    public abstract class BaseBrowserHistory<TRecord> : DataItem<TRecord>
        where TRecord : BaseBrowserHistoryRecord, new()
    {
        protected BaseBrowserHistory()
        {
        }

        protected BaseBrowserHistory(TRecord record)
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

        public DateTime VisitTime
        {
            get { return Record.visittime; }
        }

        public int VisitCount
        {
            get { return Record.visitcount; }
        }
    }

    public interface IBrowserHistoryDB : IDisposable
    {
        bool Exists { get; }
        int GetBrowserHistoryCount();
        IEnumerable<BaseBrowserHistoryRecord> GetItems();
    }

    /// <summary>
    /// Safari History.db: one entry per history item, with the title and time of its last visit.
    /// </summary>
    public sealed class BrowserHistoryDB : IBrowserHistoryDB
    {
        internal class DBHistoryRecord
        {
            public int id;
            public string title;
            public string url;
            public int visitcount;
            public double time;
        }

        const string HistorySql = "select i.id, v.title, i.url, i.visit_count as visitcount, max(v.visit_time) as time from history_items i join history_visits v on v.history_item = i.id group by i.id order by time desc";

        private string dbPath;
        private SqliteHelper helper;

        /// <summary>
        /// History.db of the Safari app or of HomeDomain, else History.plist.
        /// </summary>
        public static IBrowserHistoryDB Create(IIOSBackupStorage backupInfo, bool needCheckCreateDB)
        {
            foreach (string fileId in new string[] { "e74113c185fd8297e140cfcf9c99436c5cc06b57", "1a0e7afc19d307da602ccdcece51af33afe92c53" })
            {
                IFileInfo file = backupInfo.GetBackupFile(fileId);
                if (file.Exists)
                {
                    return new BrowserHistoryDB(file.FullName, null, needCheckCreateDB);
                }
            }
            IFileInfo plist = backupInfo.GetBackupFile("ed50eadf14505ef0b433e0c4a380526ad6656d3a");
            return new BrowserHistoryPList((plist.Exists ? plist : backupInfo.GetBackupFile("1d6740792a2b845f4c1e6220c43906d7f0afe8ab")).FullName, null, needCheckCreateDB);
        }

        public BrowserHistoryDB(string dbPath, Version iOSVersion, bool needCheckCreateDB)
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

        public int GetBrowserHistoryCount()
        {
            return helper.ExecuteIntScalar("select count(*) from history_items");
        }

        public IEnumerable<BaseBrowserHistoryRecord> GetItems()
        {
            List<BaseBrowserHistoryRecord> items = new List<BaseBrowserHistoryRecord>();
            foreach (DBHistoryRecord row in helper.ExecuteDataList<DBHistoryRecord>(HistorySql))
            {
                BaseBrowserHistoryRecord record = new BaseBrowserHistoryRecord();
                record.id = row.id;
                record.title = row.title;
                record.url = row.url;
                record.visitcount = row.visitcount;
                record.visittime = DateTimeUtils.DateTimeFrom2001(row.time);
                items.Add(record);
            }
            return items;
        }
    }

    /// <summary>
    /// Safari History.plist of old iOS: WebHistoryDates, each entry with the url under the empty key.
    /// </summary>
    public sealed class BrowserHistoryPList : IBrowserHistoryDB
    {
        private string path;

        public BrowserHistoryPList(string path, Version iOSVersion, bool needCheckCreateDB)
        {
            this.path = path;
        }

        public void Dispose()
        {
        }

        public bool Exists
        {
            get { return File.Exists(path); }
        }

        public int GetBrowserHistoryCount()
        {
            return NSDictionary.FromFile(path).TryGetArray("WebHistoryDates", new NSArray()).Count;
        }

        public IEnumerable<BaseBrowserHistoryRecord> GetItems()
        {
            List<BaseBrowserHistoryRecord> items = new List<BaseBrowserHistoryRecord>();
            foreach (NSDictionary entry in NSDictionary.FromFile(path).TryGetArray("WebHistoryDates", new NSArray()))
            {
                BaseBrowserHistoryRecord record = new BaseBrowserHistoryRecord();
                record.id = items.Count + 1;
                record.url = entry.TryGetString("");
                record.title = entry.TryGetString("title");
                record.visitcount = entry.TryGetValue("visitCount", 0);
                record.visittime = DateTimeUtils.DateTimeFrom2001(entry.TryGetValue("lastVisitedDate", 0.0));
                items.Add(record);
            }
            return items;
        }
    }
}
