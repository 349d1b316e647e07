using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// voicemail.db
    /// </summary>
    public sealed class VoicemailDB : IDisposable
    {
        internal class DBVoicemailRecord
        {
            public long id;
            public long uid;
            public string number;
            public double date;
            public double duration;
            public int flags;
            public double trashed_date;

            internal void Fill(IOSVoicemailRecord record)
            {
                record.Id = id;
                record.uid = uid;
                record.Number = number;
                record.AddedTime = DateTimeUtils.DateTimeFrom1970(date);
                record.Duration = duration;
                record.State = trashed_date != 0 ? VoicemailState.Deleted : ((flags & 1) != 0 ? VoicemailState.Read : VoicemailState.Unread);
                record.FileName = id + ".amr";
                record.Title = number;
                record.Extension = "amr";
            }
        }

        const string VoicemailQuerySql = "select ROWID as id, remote_uid as uid, sender as number, date, duration, flags, trashed_date from voicemail order by date";

        private string dbPath;
        private SqliteHelper helper;

        public VoicemailDB(string dbPath, Version iOSVersion, bool needCreate)
        {
            this.dbPath = dbPath;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public VoicemailDB(IIOSBackupStorage backupInfo, bool needCreate)
            : this(backupInfo.GetBackupFile("992df473bbb9e132f4b3b6e4d33f72171e97bc7a").FullName, null, needCreate)
        {
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public int GetCount()
        {
            return helper.ExecuteIntScalar("select count(*) from voicemail");
        }

        public IEnumerable<IOSVoicemailRecord> GetItems()
        {
            List<IOSVoicemailRecord> voicemails = new List<IOSVoicemailRecord>();
            foreach (DBVoicemailRecord db in helper.ExecuteDataList<DBVoicemailRecord>(VoicemailQuerySql))
            {
                IOSVoicemailRecord record = new IOSVoicemailRecord();
                db.Fill(record);
                voicemails.Add(record);
            }
            return voicemails;
        }
    }
}
