using System;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// WhatsApp's ChatStorage.sqlite of a backup, as the statistics count it.
    /// </summary>
    public sealed class WhatsappMsgDB : IDisposable
    {
        private string dbPath;
        private SqliteHelper helper;

        public WhatsappMsgDB(IIOSBackupStorage backupInfo, bool needCreate, bool readOnly)
        {
            dbPath = backupInfo.GetBackupFile("7c7fba66680ef796b916b067077cc246adacf01d").FullName;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public string DBPath
        {
            get { return dbPath; }
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public int GetMsgCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZWAMESSAGE");
        }
    }
}
