/*
 * Rebuilds the in-memory Viber conversation list from the backup's Viber database and can add
 * recovered deleted chats. LoadViberThreadListTask clears the list, loads every chat with its
 * messages and their attachments, and sets the list's SyncState in a finally block. When the load
 * way asks for deleted data, it runs ViberDBMsgRecoveryTask. That task scans the database folder
 * and merges recovered chats and messages into matching threads or new ones. No lock is taken
 * here, and the return value reflects only the normal load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.Recovery.DataEntityReercovery;
using ZALRELIN.Localization;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup.Viber
{
    /// <summary>表示将所有viber会话（<see cref="ViberThread"/>）列表加载到内存的异步任务。</summary>
    internal class LoadViberThreadListTask : AsyncTask
    {
        /// <summary>会话列表类。</summary>
        private ViberThreadList owner;


        /// <summary>
        /// 加载方式
        /// </summary>
        private MobileResLoadWay loadWay;
        /// <summary>初始化<see cref="LoadViberThreadListTask"/>类的新实例。</summary>
        public LoadViberThreadListTask(ViberThreadList owner, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userstate)
            : base(completed, userstate)
        {
            this.owner = owner;
            this.loadWay = loadWay;
        }

        protected override bool OnWork(object userstate)
        {
            owner.SyncState = SyncState.Loading;
            owner.ListClear();
            string dbpath = owner.Owner.Device.BackupDirectoryInfo.ViberDBFullPath;

            // Holds back 0.2 of the remaining weight for the recovery step. Recovery runs even if
            // this load failed.
            bool success = LoadViber(dbpath, base.RemainWeight - 0.2);
            if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.LoadDeletedData))
            {
                LoadDeleted(dbpath, base.RemainWeight);
            }
            // base.OnWork is not called, and a recovery failure does not change the result.
            return success;
        }

        /// <summary>加载Viber会话。</summary>
        private bool LoadViber(string dbPath, double stepWeight)
        {
            bool success = false;
            try
            {
                BackupFileInfo backupfolder = owner.Owner.Device.BackupDirectoryInfo;
                // This database is opened from the backup folder alone.
                using (ViberDB db = new ViberDB(backupfolder, false))
                {
                    if (db.Exists)
                    {
                        int chatCount = db.GetChatCount();
                        int msgCount = db.GetMsgCount();
                        StatItem statItem = owner.StatItem;
                        statItem.Count = msgCount;
                        statItem.IsDirtied = false;
                        base.OnStepChanged(0.05 * stepWeight);

                        IEnumerable<BaseViberChatRecord> chatRecords = db.GetThreads();
                        base.OnStepChanged(0.05 * stepWeight);

                        stepWeight -= 0.1 * stepWeight;
                        // Each chat reports twice and each message once. With stepWeight 1, 5
                        // chats and 90 messages, each report gets 0.9/100 = 0.009.
                        double msgweight = stepWeight / (msgCount + chatCount * 2);
                        int index = 0;
                        foreach (BaseViberChatRecord chatRecord in chatRecords)
                        {
                            ViberThread thread = new ViberThread(owner.Owner, chatRecord);
                            IEnumerable<BaseViberMessageRecord> messageRecords = db.GetItems(thread);
                            base.OnStepChanged(msgweight);

                            int subindex = 0;
                            foreach (BaseViberMessageRecord viberRecord in messageRecords)
                            {
                                ViberMsgItem item = new ViberMsgItem(thread, viberRecord);
                                IEnumerable<BaseViberAttachmentRecord> attachements = db.GetAttachments(item);
                                foreach (BaseViberAttachmentRecord attachmentRecord in attachements)
                                {
                                    ViberAttachment attachment = new ViberAttachment(item, attachmentRecord);
                                    item.Attachments.ListAdd(attachment);
                                    attachment.AcceptChanges();
                                }
                                thread.Items.ListAdd(item);
                                item.AcceptChanges();

                                base.OnStepChanged(msgweight);
                                ++subindex;
                            }

                            owner.ListAdd(thread);
                            thread.AcceptChanges();
                            thread.Items.SyncState = SyncState.Synced;

                            index += subindex;

                            base.OnStepChanged(msgweight);
                        }
                        success = true;
                    }
                }
            }
            finally
            {
                // Runs even when reading throws, so the list never stays in Loading; the exception
                // still reaches the caller.
                if (success)
                {
                    this.owner.SyncState = SyncState.Synced;
                }
                else
                {
                    this.owner.SyncState = SyncState.NotSynced;
                }
            }

            return success;
        }

        /// <summary>载恢复数据</summary>
        private bool LoadDeleted(string dbPath, double weight)
        {
            // The recovery task gets the weight left over after the normal load.
            return ExecuteTask(new ViberDBMsgRecoveryTask(owner, dbPath), weight);
        }

    }

    //viber消息恢复
    internal sealed class ViberDBMsgRecoveryTask : AsyncTask
    {
        private ViberThreadList owner;
        private string dbPath;
        public ViberDBMsgRecoveryTask(ViberThreadList owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        protected override bool OnWork(object workUserState)
        {
            iCloudDevice device = this.owner.Owner.Device;
            try
            {
                // Scans the database's directory for deleted chats, and each one reaches
                // OnChatCallback. Scan errors are logged, and the task still succeeds.
                AppRecover.Scan<DRViberChat>(Path.GetDirectoryName(dbPath), new AppRecover.ScanItemCallBack<DRViberChat>(OnChatCallback), AppRecover.ScanType.Deleted, AppRecover.ScanDBType.ViberChat_ChatItems);
            }
            catch (Exception e)
            {
                Loger.Error("Load deleted msg error:", e);
            }
            return true;
        }

        /// <summary>
        /// Looks up the loaded thread with the chat's session id and returns it through
        /// existingThread. The return value is false in every case, so callers go by whether
        /// existingThread is null.
        /// </summary>
        private bool Find(DRViberChat chat, out ViberThread existingThread)
        {
            existingThread = null;
            foreach (ViberThread thread in owner)
            {
                if (thread.Id == chat.ChatSessionID)
                {
                    existingThread = thread;
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Messages still present match by row id. Deleted ones match on number, body and time
        /// instead, and a message without a number compares as an empty string.
        /// </summary>
        private bool Find(DRViberMessage msg, ViberThread thread)
        {
            string number = msg.Number != null ? (string)((DRViberMsgNumber)msg.Number).Number : string.Empty;
            foreach (ViberMsgItem item in thread.Items)
            {
                if ((!(bool)msg.Deleted && item.Id == msg.RowID) || ((bool)msg.Deleted && item.Number == number && item.Body == (string)msg.Body && item.Time == (DateTime)msg.Date))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnChatCallback(DRViberChat chat, int percent)
        {
            ViberThread thread = null;
            if (chat != null)
            {
                // For a deleted chat the short-circuit skips Find, so thread stays null and a new
                // thread is created. Otherwise Find supplies any existing thread, and every
                // non-null chat is merged.
                if ((bool)chat.Deleted || !Find(chat, out thread))
                {
                    // A thread is built from the recovered chat only when no existing one was
                    // found.
                    if (thread == null)
                    {
                        BaseViberChatRecord record = new BaseViberChatRecord();
                        chat.Fill(record);

                        thread = new ViberThread(owner.Owner, record);
                        owner.ListAdd(thread);
                        thread.AcceptChanges();
                    }

                    foreach (DRViberMessage msg in chat.Messages)
                    {
                        if (!Find(msg, thread))
                        {
                            BaseViberMessageRecord msgRecord = new BaseViberMessageRecord();
                            msg.Fill(msgRecord);

                            ViberMsgItem item = new ViberMsgItem(thread, msgRecord);

                            // A thread whose time is unset, either MinValue or MaxValue, takes the
                            // date of the first message added to it.
                            if ((thread.Record.time == DateTime.MinValue || thread.Record.time==DateTime.MaxValue))
                            {
                                thread.Record.time = (DateTime)msg.Date;
                            }
                            if (msg.LocationMOVAttach != null)
                            {
                                BaseViberAttachmentRecord attachmentRecord = new BaseViberAttachmentRecord();
                                ((DRMessageLocalAttachment)msg.LocationMOVAttach).Fill(attachmentRecord);
                                // The attachment takes the message item's id and is flagged as
                                // recovered when the message was deleted.
                                attachmentRecord.id = item.Id;
                                attachmentRecord.IsRecovered = (bool)msg.Deleted;
                                ViberAttachment attachment = new ViberAttachment(item, attachmentRecord);
                                item.Attachments.ListAdd(attachment);
                                attachment.AcceptChanges();
                                item.Attachments.SyncState = SyncState.Synced;
                            }

                            thread.Items.ListAdd(item);
                            thread.Items.SyncState = SyncState.Synced;
                            item.AcceptChanges();
                        }
                    }
                }
            }
            // Progress is reported for every callback, including null chats.
            base.OnProgress(percent);
        }
    }
}
