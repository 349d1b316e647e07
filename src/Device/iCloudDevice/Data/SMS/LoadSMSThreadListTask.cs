using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.Base;
using ZALRELIN.Common;
using System.IO;
namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed class LoadSMSThreadListTask : AsyncTask
    {
        private SmsThreadList owner;
        private MobileResLoadWay loadWay;

        public LoadSMSThreadListTask(SmsThreadList owner, MobileResLoadWay loadWay,SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.loadWay = loadWay;
        }

        protected override bool OnWork(object workUserState)
        {
            owner.SyncState = SyncState.Syncing;
            Loger.Info("<iCloud_SMS> OnWork load ");

            bool result = false;
            base.StepCount = 3;

            this.owner.ListClear();

            iCloudDevice device = owner.Owner.Device;
            base.IncStep();

            ContactManager contactManager = device.ContactManager;

            contactManager.EnsureLoad(this);

            string localPath = device.BackupDirectoryInfo.SMSDBFullPath;

            using (ISMSDB smsDb = SMSUtils.GetSMSDB(device.BackupDirectoryInfo, false))
            {
                if (smsDb.Exists)
                {
                    int count = smsDb.GetMsgCount();

                    IEnumerable<IOSThreadRecord> threadRecords = smsDb.GetThreads();

                    int index = 0;

                    foreach (IOSThreadRecord threadRecord in threadRecords)
                    {
                        SmsThread thread = new SmsThread(owner.Owner, threadRecord);
                        int itemIndex = 0;

                        foreach (IOSSmsRecord smsRecord in smsDb.GetItems(thread))
                        {
                            SmsItem item = new SmsItem(thread, smsRecord);

                            IEnumerable<IOSAttachmentRecord> attachRecords = smsDb.GetAttachments(item, device.BackupDirectoryInfo.FilePath, true);
                            foreach (IOSAttachmentRecord attachRecord in attachRecords)
                            {

                                Attachment attach = new Attachment(item, attachRecord);

                                item.Attachments.ListAdd(attach);

                                attach.AcceptChanges();
                            }
                            thread.Items.ListAdd(item);
                            item.AcceptChanges();
                            item.Attachments.SyncState = SyncState.Synced;
                            itemIndex++;
                        }

                        if (threadRecord.Ids.Count > 1)
                        {
                            thread.Items.SortByTime();
                        }

                        this.owner.ListAdd(thread);
                        thread.AcceptChanges();

                        thread.Items.SyncState = SyncState.Synced;

                        index += itemIndex;
                        if (count > 0)
                        {
                            base.ReportStepProgress(index * 100L / count);
                        }
                    }

                    this.owner.SyncState = SyncState.Synced;
                    result = true;

                    // set owner ~ DBSize
                    FileInfo fInfo = new FileInfo(device.BackupDirectoryInfo.SMSDBFullPath);
                    owner.Owner.DBSize = fInfo.Length;
                }
                else
                {
                    this.owner.SyncState = SyncState.NoData;
                }
            }

            /// Recovery data after the smsdb is loaded.
            if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.Recovery))
            {
                this.ExecuteTask(new SMSDBRecoveryTask(owner, localPath));
            }

            Loger.Info("<iCloud_SMS> OnWork load :" + owner.SyncState.ToString());

            return result && base.OnWork(workUserState);
        }
    }

    internal sealed class SMSDBRecoveryTask : AsyncTask
    {
        SmsThreadList owner;
        private string smsDBPath;

        public SMSDBRecoveryTask(SmsThreadList owner, string smsDBPath)
        {
            this.owner = owner;
            this.smsDBPath = smsDBPath;
        }

        protected override bool OnWork(object workUserState)
        {
            try
            {
                ZALRELIN.Device.Recovery.IOSDBRecover.Scan<ZALRELIN.Device.Recovery.DRMessage>(this.owner.Owner.Device.BackupDirectoryInfo.FullName,
                                                              OnMessageCallback,
                                                              ZALRELIN.Device.Recovery.IOSDBRecover.ScanType.Deleted,
                                                              ZALRELIN.Device.Recovery.IOSDBRecover.ScanDBType.SMS);
            }
            catch (Exception ex)
            {
                Loger.Error("Load deleted msg error:",ex);
            }
            return true;
        }

        bool Find(ZALRELIN.Device.Recovery.DRMessage message, out SmsThread existingThread)
        {
            existingThread = null;

            foreach (SmsThread thread in this.owner)
            {
                if (thread.Id == message.GroupId)
                {
                    existingThread = thread;
                    foreach (ISmsItem item in thread.Items)
                    {
                        if (item.Id == message.RowId)
                        {
                            return true;
                        }
                    }

                    break;
                }
            }

            return false;
        }

        private void OnMessageCallback(ZALRELIN.Device.Recovery.DRMessage message, int percent)
        {
            SmsThread thread = null;
            if (null != message)
            {
                if (message.GroupId == 0 || !this.Find(message, out thread)
                    || ((bool)message.Deleted))
                {
                    if (null == thread)
                    {
                        IOSThreadRecord record = new IOSThreadRecord();
                        message.Fill(record);

                        thread = new SmsThread(owner.Owner, record);
                        this.owner.ListAdd(thread);
                        thread.AcceptChanges();
                    }

                    IOSSmsRecord smsRecord = new IOSSmsRecord();
                    message.Fill(smsRecord);

                    SmsItem item = new SmsItem(thread, smsRecord);
                    thread.Items.ListAdd(item);
                    thread.Items.SyncState = SyncState.Synced;
                    item.AcceptChanges();
                }
            }

            base.OnProgress(percent);
        }
    }

}
