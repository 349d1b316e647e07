using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.Recovery.DataEntityReercovery;

namespace ZALRELIN.Device.iCloudBackup.Line
{
    /// <summary>表示将Line统计信息加载到内存的异步任务。</summary>
    internal class LoadLineStatTask : AsyncTask
    {
        private LineThreadList owner;
        private bool forceReload;

        public LoadLineStatTask(LineThreadList owner, bool forceReload, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
            this.forceReload = forceReload;
        }

        protected override bool OnWork(object userstate)
        {
            using (LineDB db = new LineDB(owner.Owner.Device.BackupDirectoryInfo, false))
            {
                if (!db.Exists)
                {
                    return false;
                }
                owner.StatItem.Count = db.GetMsgCount();
                owner.StatItem.IsDirtied = false;
                return true;
            }
        }
    }

    /// <summary>表示将Line数据保存回手机的异步任务。</summary>
    internal abstract class SyncLineAsyncTask : SyncItemAsyncTask, ITransactionAsyncTask
    {
        public abstract bool Prepare(LineDB db);

        public SyncLineAsyncTask(IDataItem dataItem, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, null, null, userState, itemCompleted, dataItem)
        {
        }

        public bool WithCount
        {
            get { return base.Action == SyncItemAction.Insert; }
        }
    }

    /// <summary>表示清除所有Line信息的异步任务。</summary>
    internal class ClearAllLineTask : SyncLineAsyncTask
    {
        public ClearAllLineTask(LineManager owner, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, itemCompleted, userState)
        {
        }

        public override bool Prepare(LineDB db)
        {
            base.IsSuccess = db.ClearAll() >= 0;
            return base.IsSuccess;
        }
    }

    /// <summary>表示将Line会话保存回手机的异步任务。</summary>
    internal class SaveLineThreadTask : SyncLineAsyncTask
    {
        public SaveLineThreadTask(LineThread thread, SyncItemCompletedHandler itemCompleted, object userState)
            : base(thread, itemCompleted, userState)
        {
        }

        public override bool Prepare(LineDB db)
        {
            base.IsSuccess = db.UpdateItem((LineThread)this.DataItem) > 0;
            return base.IsSuccess;
        }
    }

    /// <summary>Line消息恢复：Line.sqlite 中已删除的 ZMESSAGE 行（及已删除的 ZCHAT 行）。</summary>
    internal sealed class LineDBRecoveryTask : AsyncTask
    {
        private LineThreadList owner;
        private string dbPath;

        public LineDBRecoveryTask(LineThreadList owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            try
            {
                AppRecover.ScanLine(dbPath, OnCallback);
            }
            catch (Exception e)
            {
                Loger.Error("Load deleted line msg error:", e);
            }
            return true;
        }

        private void OnCallback(DRLineMessage msg, int percent)
        {
            LineThread thread = owner.Find(msg.ChatId);
            if (thread == null)
            {
                BaseLineChatRecord record = new BaseLineChatRecord();
                record.id = msg.ChatId;
                record.mid = msg.ChatMid;
                record.numbers = msg.ChatMid == null ? new string[0] : new string[] { msg.ChatMid };
                record.time = msg.Time;
                record.IsRecovered = true;
                thread = new LineThread(owner.Owner, record);
                owner.ListAdd(thread);
                thread.AcceptChanges();
                thread.Items.SyncState = SyncState.Synced;
            }
            foreach (LineMsgItem item in thread.Items)
            {
                if ((msg.RowID != 0 && item.Id == msg.RowID) || (item.Number == msg.Sender && item.Body == msg.Body && item.Time == msg.Time))
                {
                    base.OnProgress(percent);
                    return;
                }
            }
            BaseLineMessageRecord msgRecord = new BaseLineMessageRecord();
            msg.Fill(msgRecord);
            LineMsgItem newItem = new LineMsgItem(thread, msgRecord);
            thread.Items.ListAdd(newItem);
            newItem.AcceptChanges();
            base.OnProgress(percent);
        }
    }
}
