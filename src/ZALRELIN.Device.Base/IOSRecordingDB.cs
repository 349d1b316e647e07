using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface IRecordingManager
    {
        IRecordingList Recordings { get; }
    }

    public interface IRecordingList : IEnumerable
    {
        int Count { get; }
        IRecordingMedia Find(object id);
    }

    public interface IRecordingMedia : IObjectIdKeyDataItem, ITitledObject, IPlayableMedia
    {
    }

    public class BaseIOSRecordingRecord : DataRecord
    {
        public long Id;
        public string Title;
        public string Path;
        public double Duration;
        public DateTime AddedTime;
    }

    /// <summary>
    /// Recordings.db (ZRECORDING), or CloudRecordings.db (ZCLOUDRECORDING) from iOS 12
    /// </summary>
    public sealed class IOSRecordingDB : IDisposable
    {
        internal class DBRecordingRecord
        {
            public long id;
            public string title;
            public string path;
            public double date;
            public double duration;
        }

        const string RecordingQuerySql = "select Z_PK as id, ZCUSTOMLABEL as title, ZPATH as path, cast(ZDATE as real) as date, ZDURATION as duration from {0} order by ZDATE";

        private string dbPath;
        private bool iOS12;
        private SqliteHelper helper;

        public IOSRecordingDB(string dbPath, Version iOSVersion)
        {
            this.dbPath = dbPath;
            iOS12 = iOSVersion.Major >= 12;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public IOSRecordingDB(IIOSBackupStorage backupInfo)
        {
            IFileInfo file = backupInfo.GetBackupFile("d772584b01fa324f5e88f2775869130f56a46e02");
            iOS12 = file.Exists;
            dbPath = iOS12 ? file.FullName : backupInfo.GetBackupFile("303e04f2a5b473c5ca2127d65365db4c3e055c05").FullName;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        private string Table
        {
            get { return iOS12 ? "ZCLOUDRECORDING" : "ZRECORDING"; }
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public int GetCount()
        {
            return helper.ExecuteIntScalar("select count(*) from " + Table);
        }

        public IEnumerable<BaseIOSRecordingRecord> GetAllRecordings()
        {
            List<BaseIOSRecordingRecord> recordings = new List<BaseIOSRecordingRecord>();
            foreach (DBRecordingRecord db in helper.ExecuteDataList<DBRecordingRecord>(string.Format(RecordingQuerySql, Table)))
            {
                BaseIOSRecordingRecord record = new BaseIOSRecordingRecord();
                record.Id = db.id;
                record.Title = db.title;
                record.Path = db.path;
                record.AddedTime = DateTimeUtils.DateTimeFrom2001(db.date);
                record.Duration = db.duration;
                recordings.Add(record);
            }
            return recordings;
        }
    }
}
