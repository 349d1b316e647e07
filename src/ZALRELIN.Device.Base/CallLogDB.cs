using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface ICallLogDB : IDisposable
    {
        bool Exists { get; }
        IEnumerable<BaseCalllogRecord> GetItems();
        int GetCallCount();
    }

    /// <summary>
    /// call_history.db (iOS 7 and older) and CallHistory.storedata (iOS 8 and later)
    /// </summary>
    public sealed class CallLogDB : ICallLogDB
    {
        internal class DBCallRecord
        {
            public int id;
            public string number;
            public double date;
            public double duration;
            public int flags;
            public int originated;
            public int answered;
            public int calltype;

            internal void Fill(BaseCalllogRecord record, bool iOS8)
            {
                record.id = id;
                record.number = number;
                record.duration = TimeSpan.FromSeconds(duration);
                bool outgoing, answered, faceTime;
                if (iOS8)
                {
                    record.time = DateTimeUtils.DateTimeFrom2001(date);
                    outgoing = originated != 0;
                    answered = this.answered != 0;
                    faceTime = calltype == 8 || calltype == 16;
                }
                else
                {
                    record.time = DateTimeUtils.DateTimeFrom1970(date);
                    outgoing = (flags & 1) != 0;
                    answered = duration > 0;
                    faceTime = (flags & 16) != 0;
                }
                record.calltype = outgoing ? CallType.Outgoing : (answered ? CallType.Incoming : CallType.Missed);
                record.extcalltype = faceTime ? ExtCallType.FaceTime : ExtCallType.Normal;
            }
        }

        const string CallsQuerySql = "select ROWID as id, address as number, date, duration, flags from call order by date";
        const string CallsQueryIOS8Sql = "select Z_PK as id, cast(ZADDRESS as text) as number, cast(ZDATE as real) as date, ZDURATION as duration, ZORIGINATED as originated, ZANSWERED as answered, ZCALLTYPE as calltype from ZCALLRECORD order by ZDATE";

        private bool iOS8;
        private string dbPath;
        private SqliteHelper helper;

        public static ICallLogDB GetDB(Version iOSVersion, string dbPath)
        {
            return new CallLogDB(iOSVersion.Major >= 8, dbPath);
        }

        public static ICallLogDB GetDB(IIOSBackupStorage backupInfo, bool needCreate)
        {
            IFileInfo file = backupInfo.GetBackupFile("5a4935c78a5255723f707230a451d79c540d2741");
            if (file.Exists)
            {
                return new CallLogDB(true, file.FullName);
            }
            return new CallLogDB(false, backupInfo.GetBackupFile("2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca").FullName);
        }

        private CallLogDB(bool iOS8, string dbPath)
        {
            this.iOS8 = iOS8;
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

        public int GetCallCount()
        {
            return helper.ExecuteIntScalar(iOS8 ? "select count(*) from ZCALLRECORD" : "select count(*) from call");
        }

        public IEnumerable<BaseCalllogRecord> GetItems()
        {
            List<BaseCalllogRecord> calls = new List<BaseCalllogRecord>();
            foreach (DBCallRecord db in helper.ExecuteDataList<DBCallRecord>(iOS8 ? CallsQueryIOS8Sql : CallsQuerySql))
            {
                BaseCalllogRecord record = new BaseCalllogRecord();
                db.Fill(record, iOS8);
                calls.Add(record);
            }
            return calls;
        }
    }
}
