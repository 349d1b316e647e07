using System;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Base.SMS;
namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed class LoadSMSStatTask : AsyncTask
    {
        private SmsThreadList owner;

        private SyncLoadKind loadKind;

        public LoadSMSStatTask(SmsThreadList owner, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState) :
            base(completed, userState)
        {
            this.owner = owner;

            this.loadKind = loadKind;
        }

        protected override bool OnWork(object workUserState)
        {
            IAsyncTask asynTask = IMobileReadSyncHelper.Load((IMobileReadSync)this.owner, SyncLoadKind.Count, null, null);

            bool result = false;
            iCloudDevice device = owner.Owner.Device;

            ContactManager contactManager = device.ContactManager;
            result = contactManager.EnsureLoad(this);

            if (result)
            {
                result = this.LoadSmsCount(this.RemainWeight);
            }

            return result;

        }

        private bool LoadSmsCount(double weight)
        {
            bool result = false;

            iCloudDevice device = owner.Owner.Device;

            using (ISMSDB smsDb = SMSUtils.GetSMSDB(device.BackupDirectoryInfo, false))
            {
                if (smsDb.Exists)
                {
                    int count = smsDb.GetMsgCount();

                    long totalAttachmentSize = smsDb.GetTotalAttachmentSize();

                    StatItem statItem = this.owner.StatItem;
                    statItem.Count = count;
                    statItem.Size = totalAttachmentSize;
                    statItem.IsDirtied = false;

                    this.OnStepChanged(weight);

                    result = true;

                }
            }

            return result;
        }
    }
}
