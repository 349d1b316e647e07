using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.Recovery
{
    /// <summary>
    /// Finds the rows of an iOS database of a backup folder, deleted ones included, and hands them on as entities.
    /// </summary>
    public static class IOSDBRecover
    {
        public delegate void ScanItemCallBack<T>(T item, int percent);

        [Flags]
        public enum ScanType
        {
            /// <summary>Deleted rows only.</summary>
            Deleted = 1,
            Delete = Deleted,
            DeleteItem = Deleted,
            ScaningOnly = Deleted,
            SQLite = Deleted,
            /// <summary>The rows still present.</summary>
            ExistItem = 2
        }

        public enum ScanDBType
        {
            SMS,
            CallHistory,
            Calendar,
            Notes_iCloud,
            Browser,
            Voicemail
        }

        /// <summary>
        /// The database file (domain, relative path) and table of each kind, newest form first;
        /// then, where the table holds other rows too, the column and the value of the rows of that kind.
        /// </summary>
        private static string[][] Sources(ScanDBType dbType)
        {
            switch (dbType)
            {
                case ScanDBType.SMS:
                    return new[] { new[] { "HomeDomain", "Library/SMS/sms.db", "message" } };
                case ScanDBType.CallHistory:
                    return new[] { new[] { "HomeDomain", "Library/CallHistoryDB/CallHistory.storedata", "ZCALLRECORD" }, new[] { "WirelessDomain", "Library/CallHistory/call_history.db", "call" } };
                case ScanDBType.Calendar:
                    return new[] { new[] { "HomeDomain", "Library/Calendar/Calendar.sqlitedb", "CalendarItem", "entity_type", "2" } };
                case ScanDBType.Notes_iCloud:
                    return new[] { new[] { "AppDomainGroup-group.com.apple.notes", "NoteStore.sqlite", "ZICCLOUDSYNCINGOBJECT" }, new[] { "HomeDomain", "Library/Notes/notes.sqlite", "ZNOTE" } };
                case ScanDBType.Browser:
                    return new[] { new[] { "AppDomain-com.apple.mobilesafari", "Library/Safari/History.db", "history_items" }, new[] { "HomeDomain", "Library/Safari/History.db", "history_items" } };
                default:
                    return new[] { new[] { "HomeDomain", "Library/Voicemail/voicemail.db", "voicemail" } };
            }
        }

        public static void Scan<T>(string backupFolder, ScanItemCallBack<T> callback, ScanType scanType, ScanDBType dbType) where T : DREntity, new()
        {
            foreach (string[] source in Sources(dbType))
            {
                string path = FindBackupFile(backupFolder, source[0], source[1]);
                if (path != null)
                {
                    ScanFile<T>(path, source[2], source.Length < 5 ? callback : (item, percent) => { if (Convert.ToString(item.GetValue(source[3])) == source[4]) callback(item, percent); }, scanType);
                    return;
                }
            }
        }

        /// <summary>
        /// The file of a backup folder (numbered snapshot folders holding files named by id), newest snapshot first;
        /// else the file of that id in the folder itself (a snapshot folder).
        /// </summary>
        internal static string FindBackupFile(string backupFolder, string domain, string relativePath)
        {
            if (!Directory.Exists(backupFolder))
                return null;
            string id = BackupService.GetBackupFileId(domain, relativePath);
            IFileInfo file = new BackupFileInfo(backupFolder).GetBackupFile(id);
            if (!file.Exists)
                file = new MutableFileInfo(Path.Combine(backupFolder, id));
            return file.Exists ? file.FullName : null;
        }

        internal static void ScanFile<T>(string path, string table, ScanItemCallBack<T> callback, ScanType scanType) where T : DREntity, new()
        {
            SQLiteRecordScanner scanner = new SQLiteRecordScanner(path);
            List<SQLiteRecordScanner.Column> columns;
            int root;
            if (!scanner.FindTable(table, out columns, out root))
                return;
            HashSet<int> pages = new HashSet<int>();
            List<KeyValuePair<long, object[]>> live = scanner.ReadLive(root, pages);
            List<object[]> rows = new List<object[]>();
            List<bool> deleted = new List<bool>();
            if ((scanType & ScanType.ExistItem) != 0)
            {
                foreach (KeyValuePair<long, object[]> row in live)
                {
                    rows.Add(SQLiteRecordScanner.WithRowId(row.Value, row.Key, columns));
                    deleted.Add(false);
                }
            }
            if ((scanType & ScanType.Deleted) != 0)
            {
                HashSet<long> liveIds = new HashSet<long>();
                foreach (KeyValuePair<long, object[]> row in live)
                    liveIds.Add(row.Key);
                foreach (object[] row in scanner.ReadDeleted(columns, pages))
                {
                    object rowid = row[columns.Count];
                    if (rowid == null || !liveIds.Contains((long)rowid))
                    {
                        rows.Add(row);
                        deleted.Add(true);
                    }
                }
            }
            for (int i = 0; i < rows.Count; i++)
            {
                T item = new T();
                item.Load(columns, rows[i], deleted[i]);
                item.Scanner = scanner;
                callback(item, (i + 1) * 100 / rows.Count);
            }
        }
    }

    /// <summary>
    /// A row found by the scan, read by column name.
    /// </summary>
    public abstract class DREntity
    {
        private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public long RowID { get; set; }

        public long RowId
        {
            get { return RowID; }
        }

        public bool Deleted { get; set; }

        internal SQLiteRecordScanner Scanner;

        internal void Load(List<SQLiteRecordScanner.Column> columns, object[] row, bool deleted)
        {
            for (int i = 0; i < columns.Count; i++)
                values[columns[i].Name] = row[i];
            object rowid = row[columns.Count];
            RowID = rowid == null ? 0 : (long)rowid;
            Deleted = deleted;
        }

        protected internal object GetValue(string column)
        {
            object value;
            return values.TryGetValue(column, out value) ? value : null;
        }

        /// <summary>
        /// A column of the live row of another table of the same database, found by its rowid (null if there is none).
        /// </summary>
        protected object GetLinkedValue(string table, string column, long rowid)
        {
            List<SQLiteRecordScanner.Column> columns;
            int root;
            if (Scanner == null || !Scanner.FindTable(table, out columns, out root))
                return null;
            int i = columns.FindIndex(c => string.Equals(c.Name, column, StringComparison.OrdinalIgnoreCase));
            foreach (KeyValuePair<long, object[]> row in Scanner.ReadLive(root, new HashSet<int>()))
                if (row.Key == rowid && i >= 0 && i < row.Value.Length)
                    return row.Value[i];
            return null;
        }

        protected string GetString(string column)
        {
            object value = GetValue(column);
            return value == null ? null : (value is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])value) : value.ToString());
        }

        protected long GetInt64(string column)
        {
            object value = GetValue(column);
            return value is long ? (long)value : (value is double ? (long)(double)value : 0);
        }

        protected double GetDouble(string column)
        {
            object value = GetValue(column);
            return value is double ? (double)value : (value is long ? (long)value : 0.0);
        }

        protected byte[] GetBytes(string column)
        {
            return GetValue(column) as byte[];
        }
    }

    /// <summary>A message of sms.db; Fill is in DRMessage.cs.</summary>
    public partial class DRMessage : DREntity { }

    /// <summary>A call of the call history; Fill is in DRCallHistory.cs.</summary>
    public partial class DRCallHistory : DREntity { }

    /// <summary>An event of Calendar.sqlitedb; Fill is in DRCalendarEvent.cs.</summary>
    public partial class DRCalendarEvent : DREntity { }

    /// <summary>A note; Fill is in DRNoteItem.cs.</summary>
    public partial class DRNoteItem : DREntity { }

    /// <summary>A Safari history item; Fill is in DRSafariItem.cs.</summary>
    public partial class DRSafariItem : DREntity { }

    /// <summary>A voicemail; Fill is in DRVoicemail.cs.</summary>
    public partial class DRVoicemail : DREntity { }
}
