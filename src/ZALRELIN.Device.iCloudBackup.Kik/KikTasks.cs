using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Kik
{
    /// <summary>表示将Kik帐号、会话、消息及附件加载到内存的异步任务。</summary>
    internal class LoadKikThreadListTask : AsyncTask
    {
        private KikThreadList owner;
        private MobileResLoadWay loadWay;

        public LoadKikThreadListTask(KikThreadList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadWay = loadWay;
        }

        protected override bool OnWork(object workUserState)
        {
            owner.SyncState = SyncState.Loading;
            owner.ListClear();
            bool success = false;
            KikManager manager = owner.Owner;
            using (KikDB db = new KikDB(manager.Device.BackupDirectoryInfo, false))
            {
                if (db.Exists)
                {
                    db.FillAccount(manager.Account);
                    int count = 0;
                    foreach (BaseKikChatRecord record in db.GetThreads())
                    {
                        KikThread thread = new KikThread(manager, record);
                        foreach (BaseKikMessageRecord msgRecord in db.GetItems(thread, manager.Account.UserName))
                        {
                            KikMsgItem item = new KikMsgItem(thread, msgRecord);
                            foreach (BaseKikMsgAttachmentRecord attachmentRecord in db.GetAttachments(item))
                            {
                                KikAttachment attachment = new KikAttachment(item, attachmentRecord);
                                item.Attachments.ListAdd(attachment);
                                attachment.AcceptChanges();
                            }
                            item.Attachments.SyncState = SyncState.Synced;
                            thread.Items.ListAdd(item);
                            item.AcceptChanges();
                            count++;
                        }
                        thread.Items.SyncState = SyncState.Synced;
                        owner.ListAdd(thread);
                        thread.AcceptChanges();
                    }
                    owner.StatItem.Count = count;
                    owner.StatItem.IsDirtied = false;
                    success = true;
                }
            }
            owner.SyncState = success ? SyncState.Loaded : SyncState.Unloaded;
            return success && base.OnWork(workUserState);
        }
    }

    /// <summary>表示加载Kik消息数的异步任务。</summary>
    internal class LoadKikStatTask : AsyncTask
    {
        private KikThreadList owner;
        private bool forceReload;

        public LoadKikStatTask(KikThreadList owner, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
        }

        protected override bool OnWork(object workUserState)
        {
            using (KikDB db = new KikDB(owner.Owner.Device.BackupDirectoryInfo, false))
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

    /// <summary>表示将Kik数据保存回手机的异步任务。</summary>
    internal abstract class SyncKikAsyncTask : SyncItemAsyncTask, ITransactionAsyncTask
    {
        public abstract bool Prepare(KikDB db);

        public SyncKikAsyncTask(IDataItem dataItem, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, null, null, userState, itemCompleted, dataItem)
        {
        }

        public bool WithCount
        {
            get { return base.Action == SyncItemAction.Insert; }
        }
    }

    /// <summary>表示清除所有Kik信息的异步任务。</summary>
    internal class ClearAllKikTask : SyncKikAsyncTask
    {
        public ClearAllKikTask(KikManager owner, SyncItemCompletedHandler itemCompleted, object userState)
            : base(null, itemCompleted, userState)
        {
        }

        public override bool Prepare(KikDB db)
        {
            base.IsSuccess = db.ClearAll() >= 0;
            return base.IsSuccess;
        }
    }

    /// <summary>表示将Kik会话保存回手机的异步任务。</summary>
    internal class SaveKikThreadTask : SyncKikAsyncTask
    {
        public SaveKikThreadTask(KikThread thread, SyncItemCompletedHandler itemCompleted, object userState)
            : base(thread, itemCompleted, userState)
        {
        }

        public override bool Prepare(KikDB db)
        {
            base.IsSuccess = db.UpdateThread((KikThread)this.DataItem) > 0;
            return base.IsSuccess;
        }
    }
}
