/*
 * Writes a single edited Viber call log or thread back through the database passed to Prepare.
 * Each task hands its item to the base class as DataItem and exposes it again with the concrete
 * type. Success requires the update to report at least one affected row.
 */
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Localization;

namespace ZALRELIN.Device.iCloudBackup.Viber
{
    /// <summary>表示将Viber通话记录保存回手机的异步任务。</summary>
    internal class SaveViberCallItemTask : SyncViberAsyncTask
    {
        /// <summary>
        /// Same object as DataItem, kept with its concrete type.
        /// </summary>
        private ViberCallItem owner;
        /// <summary>初始化<see cref="SaveViberCallItemTask"/>类的新实例。</summary>
        public SaveViberCallItemTask(ViberCallItem owner, SyncItemCompletedHandler completed, object userstate)
            : base(owner, completed, userstate)
        {
            this.owner = owner;
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IViberDB db)
        {
            // Zero affected rows counts as failure.
            base.IsSuccess = db.UpdateCallItem(this.DataItem) > 0;

            return base.IsSuccess;
        }

        /// <summary>
        /// Hides the base property to return the item as a call item; the cast holds because the
        /// constructor passes a ViberCallItem.
        /// </summary>
        public new ViberCallItem DataItem
        {
            get { return (ViberCallItem)base.DataItem; }
        }
    }

    /// <summary>表示将Viber会话保存回手机的异步任务。</summary>
    internal class SaveViberThreadTask : SyncViberAsyncTask
    {
        private ViberThread owner;
        /// <summary>初始化<see cref="SaveViberThreadTask"/>类的新实例。</summary>
        public SaveViberThreadTask(ViberThread owner, SyncItemCompletedHandler completed, object userstate)
            : base(owner, completed, userstate)
        {
            this.owner = owner;
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IViberDB db)
        {
            // Succeeds only if the thread update affects one or more rows.
            base.IsSuccess = db.UpdateItem(this.DataItem) > 0;

            return base.IsSuccess;
        }

        public new ViberThread DataItem
        {
            get { return (ViberThread)base.DataItem; }
        }
    }
}
