/*
 * Defines the base for tasks that write WeChat data back to the device, plus three concrete tasks
 * for a thread, a message and an attachment. Each task hands its item to the base as DataItem and
 * exposes it again with its concrete type, while Prepare applies the change. Only the thread task
 * calls the database. The message and attachment tasks return the current IsSuccess without
 * touching it.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup.WeChat
{
    /// <summary>表示将WeChat数据保存回手机的异步任务。</summary>
    internal abstract class SyncWeChatAsyncTask : SyncItemAsyncTask, ITransactionAsyncTask
    {
        /// <summary>准备任务数据。</summary>
        public abstract bool Prepare(ZALRELIN.Device.Base.IWeChatMsgDB db);

        /// <summary>初始化<see cref="SyncWeChatAsyncTask"/>类的新实例。</summary>
        public SyncWeChatAsyncTask(IDataItem dataItem, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, null, null, userState, itemCompleted, dataItem)
        {
        }
        /// <summary>获取一个值，指示是否在进度报告中包括进度。</summary>
        public bool WithCount
        {
            // True only for inserts.
            get { return base.Action == SyncItemAction.Insert; }
        }
    }

    /// <summary>表示将WeChat DataItem保存回手机的异步任务。</summary>
    internal class SaveWeChatThreadTask : SyncWeChatAsyncTask
    {
        public SaveWeChatThreadTask(WeChatThread thread,
            SyncItemCompletedHandler itemCompleted, object userState)
            : base(thread, itemCompleted, userState)
        {
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IWeChatMsgDB db)
        {
            // Success needs at least one updated row; zero rows counts as failure.
            base.IsSuccess = db.UpdateThread(this.DataItem) > 0;

            return base.IsSuccess;
        }

        public new WeChatThread DataItem
        {
            get { return (WeChatThread)base.DataItem; }
        }
    }

    /// <summary>表示将WeChat DataItem保存回手机的异步任务。</summary>
    internal class SaveWeChatItemTask : SyncWeChatAsyncTask
    {
        public SaveWeChatItemTask(WeChatMsgItem item,
            SyncItemCompletedHandler itemCompleted, object userState)
            : base(item, itemCompleted, userState)
        {
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IWeChatMsgDB db)
        {
            // No database call is made; the result is whatever IsSuccess already holds.
            return base.IsSuccess;
        }

        /// <summary>
        /// Returns the item given to the constructor as a message item.
        /// </summary>
        public new WeChatMsgItem DataItem
        {
            get { return (WeChatMsgItem)base.DataItem; }
        }
    }

    /// <summary>表示将WeChat DataItem保存回手机的异步任务。</summary>
    internal class SaveWeChatAttachmentTask : SyncWeChatAsyncTask
    {
        public SaveWeChatAttachmentTask(WeChatAttachment item,
            SyncItemCompletedHandler itemCompleted, object userState)
            : base(item, itemCompleted, userState)
        {
        }

        /// <summary>准备任务数据。</summary>
        public override bool Prepare(ZALRELIN.Device.Base.IWeChatMsgDB db)
        {
            // No database call is made; the result is whatever IsSuccess already holds.
            return base.IsSuccess;
        }

        /// <summary>
        /// Returns the item given to the constructor as an attachment.
        /// </summary>
        public new WeChatAttachment DataItem
        {
            get { return (WeChatAttachment)base.DataItem; }
        }
    }
}
