using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup.Reminders
{
    /// <summary>
    /// Finds the reminders database of the backup: from iOS 14 the largest Reminders store
    /// (HomeDomain, Library/Reminders/Container_v1/Stores/Data-*.sqlite), before that Calendar.sqlitedb.
    /// </summary>
    class RemindersDBLoadTask : AsyncTask
    {
        private ReminderManager owner;
        private string remindersDBPath;

        public RemindersDBLoadTask(ReminderManager owner, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
        }

        public string RemindersDBPath
        {
            get { return this.remindersDBPath; }
        }

        protected override bool OnWork(object workUserState)
        {
            BackupDirectoryInfo backup = this.owner.Device.BackupDirectoryInfo;
            if (this.owner.Device.Version.Major < 14)
            {
                this.remindersDBPath = backup.CalendarDBFullPath;
                return true;
            }
            BackupSearchRole condition = new BackupSearchRole("HomeDomain", MbdbFileType.File, "Library/Reminders/Container_v1/Stores/Data-", new string[] { "sqlite" });
            condition.PathMatchType = BackupPathMatchType.StartsWith;
            long size = -1;
            foreach (MBFileRecord record in backup.ManifestDB.SearchItems(condition))
            {
                FileInfo file = new FileInfo(backup.GetBackupFilePath(record.FileId));
                if (file.Exists && file.Length > size)
                {
                    size = file.Length;
                    this.remindersDBPath = file.FullName;
                }
            }
            return true;
        }
    }
}
