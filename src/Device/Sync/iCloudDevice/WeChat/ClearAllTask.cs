/*
 * Clears all WeChat messages through the database given to Prepare; the task has no data item.
 */
using ZALRELIN.Common;
using ZALRELIN.Localization;

namespace ZALRELIN.Device.iCloudBackup.WeChat
{
    /// <summary>表示清除手机上所有WeChat信息的异步任务。</summary>
    internal class ClearAllWeChatTask : SyncWeChatAsyncTask
    {
        /// <summary>初始化<see cref="ClearAllWeChatTask"/>类的新实例。</summary>
        public ClearAllWeChatTask(WeChatManager owner, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, itemCompleted, userState)
        {
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IWeChatMsgDB db)
        {
            // A result of zero or more counts as success, so clearing an empty database succeeds.
            base.IsSuccess = db.ClearAll() >= 0;

            return base.IsSuccess;
        }
    }
}
