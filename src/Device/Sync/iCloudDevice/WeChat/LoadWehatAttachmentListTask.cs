/*
 * Loads the attachments of one WeChat message into its attachment list. OnWork holds the lock of
 * the manager's thread collection while it clears the list and reads the message's attachment
 * records from the backup's message database. It adds one attachment object per record, then sets
 * SyncState to Synced or NotSynced. The base work runs only after a successful load.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup.WeChat
{
    /// <summary>表示将WeChat一个会话包含的附件列表加载到内存的异步任务。</summary>
    internal sealed class LoadWeChatAttachmentListTask : AsyncTask
    {
        /// <summary>附件列表。</summary>
        private WeChatAttachmentList owner;

        private MobileResLoadWay loadWay;

        /// <summary>初始化<see cref="LoadWeChatAttachmentListTask"/>类的新实例。</summary>
        public LoadWeChatAttachmentListTask(WeChatAttachmentList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;

            this.loadWay = loadWay;
        }

        /// <summary>执行任务的工作。</summary>
        protected override bool OnWork(object workUserState)
        {
            owner.SyncState = SyncState.Loading;
            // The list is cleared here and again once the lock is held, so it is empty both while
            // waiting and before filling.
            owner.ListClear();

            bool result = false;
            // The device is reached through message, thread and manager, so owner.SmsItem must
            // have a thread.
            WeChatManager manager = owner.SmsItem.Thread.Owner;
            iCloudDevice device = manager.Device;
            // Shares the lock used by the thread loaders, so attachments are not read while the
            // threads are being rebuilt.
            lock (((System.Collections.ICollection)device.WeChatManager.Threads).SyncRoot)
            {
                owner.ListClear();

                BackupFileInfo backupInfo = device.BackupDirectoryInfo;

                result = LoadAttachments(backupInfo, base.RemainWeight);

                if (result)
                {
                    owner.SyncState = SyncState.Synced;
                }
                else
                {
                    owner.SyncState = SyncState.NotSynced;
                }
            }
            return result && base.OnWork(workUserState);
        }

        /// <summary>加载所有附件。</summary>
        private bool LoadAttachments(IIOSBackupStorage backupInfo, double weight)
        {
            bool success = false;
            using (WeChatMsgDB db = new WeChatMsgDB(backupInfo, false))
            {
                if (db.Exists)
                {
                    IEnumerable<BaseWeChatAttachmentRecord> records = db.GetAttachments(owner.SmsItem);

                    foreach (BaseWeChatAttachmentRecord record in records)
                    {
                        WeChatAttachment attachment = new WeChatAttachment(owner.SmsItem, record);
                        owner.ListAdd(attachment);
                        attachment.AcceptChanges();
                    }

                    // Success only means the database exists; a message with no attachments still
                    // ends Synced.
                    success = true;
                }
            }

            return success;
        }
    }
}
