/*
 * Represents one Viber call-log entry in an iCloud backup, built around a BaseCalllogRecord. It
 * can wrap an existing record, or it can fill a new record for an added call, which is marked
 * NotInContact. Saving does not write at once. The item's SaveViberCallItemTask is queued on the
 * owning ViberManager's transaction and runs when that transaction commits.
 */
using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.Viber;

namespace ZALRELIN.Device.iCloudBackup
{
    class ViberCallItem : ZALRELIN.Device.Base.BaseCalllog<BaseCalllogRecord>, ICallItem
    {
        ViberManager owner;

        public ViberCallItem(ViberManager owner, BaseCalllogRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Used for newly added calls. It writes straight into the Record supplied by the base
        /// class and always sets ExtCallType.NotInContact.
        /// </summary>
        public ViberCallItem(ViberManager owner, int id, string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            this.Record.id = id;
            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            this.Record.extcalltype = ExtCallType.NotInContact;
        }

        #region IRecoveryItemSync Members

        /// <summary>
        /// Queues the task through AddTaskDelayCommit instead of starting it, so nothing is written
        /// until the manager commits.
        /// </summary>
        public override IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            Owner.AddTaskDelayCommit(task);
            return task;
        }

        /// <summary>
        /// Returns the save task without queuing it, so a list can collect it as a child of its own
        /// task.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return new SaveViberCallItemTask(this, completed, userState);
        }

        #endregion

        #region IRecoveryViberCallItem Members

        public ViberManager Owner{get { return owner; }}
        #endregion
    }
}
