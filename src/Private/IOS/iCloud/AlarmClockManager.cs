/*
 * Links an iCloudDevice to its alarm list. It creates the AlarmClockList with itself as owner,
 * exposes the device for the list's path lookups, and stores the database size that the list sets
 * through the internal setter while loading.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    class AlarmClockManager : IAlarmClockManager
    {
        iCloudDevice device;
        AlarmClockList alarmClocks;
        long dbSize;

        public AlarmClockManager(iCloudDevice device)
        {
            this.device = device;
            alarmClocks = new AlarmClockList(this);
        }

        public iCloudDevice Device
        {
            get { return device; }
        }

        public IAlarmClockList Alarms
        {
            get { return alarmClocks; }
        }

        #region IMobileResDBSize 成员

        public long DBSize
        {
            get { return dbSize; }
            internal set { dbSize = value; }
        }

        #endregion
    }
}
