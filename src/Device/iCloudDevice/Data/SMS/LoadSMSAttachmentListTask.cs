using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.Base;
using ZALRELIN.Common;
namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed class LoadSMSAttachmentListTask : AsyncTask
    {
        private AttachmentList owner;
        private bool forceReload;

        public LoadSMSAttachmentListTask(AttachmentList owner, bool forceReload,SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;

            owner.SyncState = SyncState.Syncing;
        }

      

        protected override bool OnWork(object workUserState)
        {
            Loger.Info("<iCloud_SMS> Attach OnWork load ");

            bool result = false;
            base.StepCount = 2;

            this.owner.ListClear();

            iCloudDevice device = owner.SmsItem.Thread.Owner.Device;

            SmsItem smsItem = owner.SmsItem;

            base.IncStep();

            ContactManager contactManager = device.ContactManager;
            contactManager.EnsureLoad(this);

            using (ISMSDB smsDb = SMSUtils.GetSMSDB(device.BackupDirectoryInfo, false))
            {
                if (smsDb.Exists)
                {
                    IEnumerable<IOSAttachmentRecord> attachRecords = smsDb.GetAttachments(smsItem, device.BackupDirectoryInfo.FilePath, true);
                    foreach (IOSAttachmentRecord attachRecord in attachRecords)
                    {
                        Attachment attach = new Attachment(smsItem, attachRecord);
                        this.owner.ListAdd(attach);
                        attach.AcceptChanges();
                    }

                    this.owner.SyncState = SyncState.Synced;
                    result = true;
                }
                else
                {
                    this.owner.SyncState = SyncState.NoData;
                }
            }


            Loger.Info("<iCloud_SMS> Attach OnWork load " + owner.SyncState.ToString());

            return result && base.OnWork(workUserState);
        }

    }
}
