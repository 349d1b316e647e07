using System;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// AddressBook.sqlitedb of a backup, as the statistics count it.
    /// </summary>
    public sealed class ContactDB : IDisposable
    {
        private string dbPath;
        private SqliteHelper helper;

        public ContactDB(IIOSBackupStorage backupInfo)
        {
            dbPath = backupInfo.GetBackupFile("31bb7ba8914766d4ba40d6dfb6113c8b614be442").FullName;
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

        public int GetContactCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ABPerson");
        }
    }
}
