using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup.Reminders
{
    /// <summary>
    /// Merges the deleted reminders of the reminders database into the list, marked recovered:
    /// from iOS 14 the rows of ZREMCDREMINDER, before that the reminder rows (entity_type 3) of CalendarItem.
    /// </summary>
    class ReminderDBRecoveryTask : AsyncTask
    {
        private ReminderManager owner;
        private string dbPath;

        public ReminderDBRecoveryTask(ReminderManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            IOSDBRecover.ScanFile<DRReminder>(dbPath, owner.Device.Version.Major >= 14 ? "ZREMCDREMINDER" : "CalendarItem", OnScanItem, IOSDBRecover.ScanType.Deleted);
            return true;
        }

        private void OnScanItem(DRReminder item, int percent)
        {
            if (item.IsReminder)
            {
                BaseIOSReminderRecord record = new BaseIOSReminderRecord();
                item.Fill(record);
                Reminder reminder = new Reminder(owner, record);
                owner.Reminders.ListAdd(reminder);
                reminder.AcceptChanges();
            }
            OnProgress(percent);
        }

        private class DRReminder : DREntity
        {
            private bool IsCalendarItem
            {
                get { return GetValue("entity_type") != null; }
            }

            public bool IsReminder
            {
                get { return !IsCalendarItem || GetInt64("entity_type") == 3; }
            }

            public void Fill(BaseReminderRecord record)
            {
                record.IsRecovered = Deleted;
                record.id = (int)RowID;
                record.title = GetString(IsCalendarItem ? "summary" : "ZTITLE");
                record.description = GetString(IsCalendarItem ? "description" : "ZNOTES");
                record.addedTime = CalendarDB.ToTime(GetValue(IsCalendarItem ? "creation_date" : "ZCREATIONDATE"));
                record.modifiedTime = CalendarDB.ToTime(GetValue(IsCalendarItem ? "last_modified" : "ZLASTMODIFIEDDATE"));
                record.dueTime = CalendarDB.ToTime(GetValue(IsCalendarItem ? "due_date" : "ZDUEDATE"));
                record.priority = (int)GetInt64(IsCalendarItem ? "priority" : "ZPRIORITY");
                record.list = GetLinkedValue(IsCalendarItem ? "Calendar" : "ZREMCDBASELIST", IsCalendarItem ? "title" : "ZNAME", GetInt64(IsCalendarItem ? "calendar_id" : "ZLIST")) as string;
                record.completed = IsCalendarItem ? GetValue("completion_date") != null : GetInt64("ZCOMPLETED") != 0;
            }
        }
    }
}
