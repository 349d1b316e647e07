using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.Base;
using ZALRELIN.Common;
namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed class LoadSMSItemListTask : AsyncTask
    {
        private SmsItemList owner;
        private bool forceReload;

        public LoadSMSItemListTask(SmsItemList owner, bool forceReload,SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;

            owner.SyncState = SyncState.Syncing;
        }

      
        protected override bool OnWork(object workUserState)
        {
            bool result = false;
            base.StepCount = 2;

            this.owner.ListClear();

            iCloudDevice device = owner.Owner.Owner.Device;

            SmsThread thread = owner.Owner;

            ContactManager contactManager = device.ContactManager;
            contactManager.EnsureLoad(this);

            using (ISMSDB smsDb = SMSUtils.GetSMSDB(device.BackupDirectoryInfo, false))
            {
                if (smsDb.Exists)
                {

                    IEnumerable<IOSSmsRecord> smsRecords;

                    if (this.owner.LoadAllMsg)
                    {
                        smsRecords = smsDb.GetItems();
                    }
                    else
                    {
                        smsRecords = smsDb.GetItems(thread);
                    }

                    foreach (IOSSmsRecord smsRecord in smsRecords)
                    {
                        SmsItem item = new SmsItem(thread, smsRecord);

                        IEnumerable<IOSAttachmentRecord> attachRecords = smsDb.GetAttachments(item, device.BackupDirectoryInfo.FilePath, true);
                        foreach (IOSAttachmentRecord attachRecord in attachRecords)
                        {
                            Attachment attach = new Attachment(item, attachRecord);

                            item.Attachments.ListAdd(attach);

                            attach.AcceptChanges();
                        }
                        this.owner.ListAdd(item);

                        item.AcceptChanges();

                        item.Attachments.SyncState = SyncState.Synced;
                    }

                    this.owner.SyncState = SyncState.Synced;
                    result = true;

                }
                else
                {
                    this.owner.SyncState = SyncState.NoData;
                }
            }

           


            return result && base.OnWork(workUserState);
        }

    }
}
