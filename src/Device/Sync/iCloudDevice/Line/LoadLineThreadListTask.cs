/*
 * Rebuilds the in-memory Line conversation list from the backup's message database. OnWork first
 * runs LoadLineDBTask as a sub-task to find the database. LoadLine then reads the chats, their
 * messages and each message's attachments into thread objects. When the load way asks for deleted
 * data, LoadDeleted runs a recovery task on the same file. The whole load holds the lock of the
 * manager's thread collection, and the list's SyncState moves from Loading to Synced or NotSynced
 * depending only on LoadLine.
 */
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Line
{
    /// <summary>表示将所有Line会话加载到内存的异步任务。</summary>
    internal class LoadLineThreadListTask : AsyncTask
    {
        /// <summary>Line会话列表。</summary>
        private LineThreadList owner;
        /// <summary>
        /// Flags checked for LoadDeletedData to decide whether deleted records are also recovered.
        /// </summary>
        private MobileResLoadWay loadWay;
        /// <summary>初始化<see cref="LoadLineThreadListTask"/>类的新实例。</summary>
        public LoadLineThreadListTask(LineThreadList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
            this.loadWay = loadWay;
        }

        protected override bool OnWork(object userstate)
        {
            owner.SyncState = SyncState.Loading;
            bool result = false;
            ZALRELIN.Device.iCloudBackup.iCloudDevice device = this.owner.Owner.Device;
            // Locks the same collection that other loaders of these threads lock, so two loads
            // cannot clear and fill the list at once.
            lock (((System.Collections.ICollection)device.LineManager.Threads).SyncRoot)
            {
                // If another load finished while this one waited for the lock, its result is kept
                // and the reload is skipped. This early return also skips base.OnWork.
                if (owner.SyncState == SyncState.Synced)
                {
                    return true;
                }
                // The list is emptied before reloading so that threads from an earlier load are
                // not duplicated.
                owner.ListClear();
                bool success = true;
                // The sub-task has no completion handler; only its DBPath is used afterwards.
                LoadLineDBTask loadDbTask = new LoadLineDBTask(owner.Owner, null, null);
                success = ExecuteTask(loadDbTask, null, TaskStep.None, base.RemainWeight - 0.2);
                if (success)
                {
                    // Runs only when the database was found; a missing or tiny file leaves result
                    // false and the list NotSynced.
                    result = LoadLine(loadDbTask.DBPath, base.RemainWeight - 0.1);
                    // The recovery result does not change result, so a failed recovery still
                    // leaves the list Synced if LoadLine succeeded.
                    if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.LoadDeletedData))
                    {
                        LoadDeleted(loadDbTask.DBPath, base.RemainWeight);
                    }
                }
                if (result)
                {
                    owner.SyncState = SyncState.Synced;
                }
                else
                {
                    owner.SyncState = SyncState.NotSynced;
                }
            }
            if (result)
            {
                // Base work runs only after a successful load; a failure returns false without it.
                return base.OnWork(userstate);
            }
            return false;
        }

        /// <summary>加载Line会话。</summary>
        private bool LoadLine(string dbPath, double stepWeight)
        {
            bool success = false;
            using (LineDB db = new LineDB(owner.Owner.Device.BackupDirectoryInfo, dbPath, false))
            {
                if (db.Exists)
                {
                    // Counts are read first so that the message count can fill the statistics item
                    // and the remaining weight can be split per record.
                    int chatCount = db.GetChatCount();
                    int msgCount = db.GetMsgCount();
                    StatItem statItem = owner.StatItem;
                    statItem.Count = msgCount;
                    statItem.IsDirtied = false;
                    base.OnStepChanged(0.05 * stepWeight);

                    IEnumerable<BaseLineChatRecord> chatRecords = db.GetThreads();
                    base.OnStepChanged(0.05 * stepWeight);

                    stepWeight -= 0.1 * stepWeight;
                    // Each chat reports progress twice and each message once, so the divisor
                    // counts every report. With stepWeight 1, 10 chats and 100 messages, the two
                    // initial steps take 0.1 and each report gets 0.9/120 = 0.0075.
                    double msgweight = stepWeight / (msgCount + chatCount * 2);
                    int index = 0;
                    foreach (BaseLineChatRecord chatRecord in chatRecords)
                    {
                        LineThread thread = new LineThread(owner.Owner, chatRecord);
                        IEnumerable<BaseLineMessageRecord> messageRecords = db.GetItems(thread);
                        base.OnStepChanged(msgweight);

                        int subindex = 0;
                        foreach (BaseLineMessageRecord lineRecord in messageRecords)
                        {
                            LineMsgItem item = new LineMsgItem(thread, lineRecord);
                            IEnumerable<BaseLineAttachmentRecord> attachements = db.GetAttachments(item);
                            foreach (BaseLineAttachmentRecord attachmentRecord in attachements)
                            {
                                LineAttachment attachment = new LineAttachment(item, attachmentRecord);
                                item.Attachments.ListAdd(attachment);
                                attachment.AcceptChanges();
                            }
                            thread.Items.ListAdd(item);
                            item.AcceptChanges();

                            base.OnStepChanged(msgweight);
                        }

                        owner.ListAdd(thread);
                        thread.AcceptChanges();
                        // Marks each thread's item list as loaded, since its messages were filled
                        // here.
                        thread.Items.SyncState = SyncState.Synced;

                        index += subindex;

                        base.OnStepChanged(msgweight);
                    }
                    // Success only means the database opened; it stays true even when there are no
                    // chats.
                    success = true;
                }
            }

            // False only when the database file did not exist.
            return success;
        }

        /// <summary>载恢复数据</summary>
        private bool LoadDeleted(string dbPath, double weight)
        {
            // Recovery reads the same database file and adds the recovered records to owner.
            AsyncTask task = new LineDBRecoveryTask(owner, dbPath);

            return ExecuteTask(task, weight);
        }
    }
}
