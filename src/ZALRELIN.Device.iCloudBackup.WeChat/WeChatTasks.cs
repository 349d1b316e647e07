using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.WeChat
{
    /// <summary>表示将WeChat帐号、会话、消息及附件加载到内存的异步任务。</summary>
    internal class LoadWeChatThreadListTask : AsyncTask
    {
        private WeChatThreadList owner;
        private MobileResLoadWay loadWay;

        public LoadWeChatThreadListTask(WeChatThreadList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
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
            WeChatManager manager = owner.Owner;
            using (WeChatMsgDB db = new WeChatMsgDB(manager.Device.BackupDirectoryInfo, false))
            {
                if (db.Exists)
                {
                    manager.AccountDir = db.AccountDir;
                    manager.SetWeChatAccount(db.GetAccount());
                    int count = 0;
                    foreach (BaseWeChatChatRecord record in db.GetThreads())
                    {
                        WeChatThread thread = new WeChatThread(manager, record);
                        foreach (BaseWeChatMsgRecord msgRecord in db.GetItems(thread))
                        {
                            WeChatMsgItem item = new WeChatMsgItem(thread, msgRecord);
                            thread.UpdateLocalId(item.LocalId);
                            foreach (BaseWeChatAttachmentRecord attachmentRecord in db.GetAttachments(item))
                            {
                                WeChatAttachment attachment = new WeChatAttachment(item, attachmentRecord);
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
            owner.SyncState = success ? SyncState.Synced : SyncState.NotSynced;
            return success && base.OnWork(workUserState);
        }
    }

    /// <summary>表示加载WeChat消息数的异步任务。</summary>
    internal class LoadWeChatStatTask : AsyncTask
    {
        private WeChatThreadList owner;
        private bool forceReload;

        public LoadWeChatStatTask(WeChatThreadList owner, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
        }

        protected override bool OnWork(object workUserState)
        {
            using (WeChatMsgDB db = new WeChatMsgDB(owner.Owner.Device.BackupDirectoryInfo, false))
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

    /// <summary>表示将WeChat联系人（Friend）加载到内存的异步任务。</summary>
    internal class LoadWeChatContactListTask : AsyncTask
    {
        private WeChatContactItemList owner;
        private MobileResLoadWay loadWay;

        public LoadWeChatContactListTask(WeChatContactItemList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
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
            using (WeChatMsgDB db = new WeChatMsgDB(owner.Owner.Device.BackupDirectoryInfo, false))
            {
                if (db.Exists)
                {
                    foreach (BaseWeChatContactRecord record in db.GetContacts())
                    {
                        WeChatContactItem item = new WeChatContactItem(owner.Owner, record);
                        owner.ListAdd(item);
                        item.AcceptChanges();
                    }
                    success = true;
                }
            }
            owner.SyncState = success ? SyncState.Synced : SyncState.NotSynced;
            return success;
        }
    }
}
