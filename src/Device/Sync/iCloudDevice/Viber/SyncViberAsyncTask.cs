/*
 * Base for tasks that write Viber data back to the device. Subclasses implement Prepare to apply
 * their change to the database, and the data item and completion handler go to the base sync task
 * with the other base arguments null.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Viber
{
    /// <summary>表示将Viber数据保存回手机的异步任务。</summary>
    internal abstract class SyncViberAsyncTask : SyncItemAsyncTask, ITransactionAsyncTask
    {
        /// <summary>准备任务数据。</summary>
        public abstract bool Prepare(ZALRELIN.Device.Base.IViberDB db);

        /// <summary>初始化<see cref="SyncViberAsyncTask"/>类的新实例。</summary>
        public SyncViberAsyncTask(IDataItem dataItem, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, null, null, userState, itemCompleted, dataItem)
        {
        }
        /// <summary>获取一个值，指示是否在进度报告中包括进度。</summary>
        public bool WithCount
        {
            // Progress counts are included only for inserts.
            get { return base.Action == SyncItemAction.Insert; }
        }
    }
}
