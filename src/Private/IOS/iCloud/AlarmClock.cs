/*
 * Holds one alarm read from an iCloud backup. It is a BaseAlarmClockItem built either from
 * explicit values or from a stored record, plus a back-reference to its AlarmClockManager.
 * GetSaveTask returns null.
 */
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class AlarmClock : BaseAlarmClockItem<BaseAlarmClockRecord>
    {
        AlarmClockManager owner;

        public AlarmClock(AlarmClockManager owner, string label, int hour, int minutes, AlarmRepeats repeat, bool snooze, bool vibrate)
            : base(label, hour, minutes, repeat, snooze, vibrate)
        {
            this.owner = owner;
        }

        public AlarmClock(AlarmClockManager owner, BaseAlarmClockRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        public IAsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

    }
}
