/*
 * Clears all Viber data through the database handed to Prepare; the task carries no data item.
 */
using ZALRELIN.Common;
using ZALRELIN.Localization;

namespace ZALRELIN.Device.iCloudBackup.Viber
{
    /// <summary>表示清除手机上所有Viber信息的异步任务。</summary>
    internal class ClearAllViberTask : SyncViberAsyncTask
    {
        /// <summary>初始化<see cref="ClearAllViberTask"/>类的新实例。</summary>
        public ClearAllViberTask(ViberManager owner, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, itemCompleted, userState)
        {
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IViberDB db)
        {
            // Any non-negative result, zero included, counts as success, so clearing an already
            // empty database still succeeds.
            base.IsSuccess = db.ClearAll() >= 0;

            return base.IsSuccess;
        }
    }
}
