using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.Base;
namespace ZALRELIN.Device.iCloudBackup
{
    internal class SmsThread : BaseSmsThread<IOSThreadRecord>, ISmsThread, IMsgThread, IBaseIOSSmsThread, ISmsThread2, IRWIntIdKeyDataItem
    {
        private SMSManager owner;
        private SmsItemList items;

        internal int autoid;

        internal SmsThread(SMSManager owner)
        {
            this.owner = owner;
            this.items = new SmsItemList(this);
            ((DataItemListInternal)this.items).ItemChanged += new DataItemChangeEventHandler(this.OnSmsItemChanged);
        }

        internal SmsThread(SMSManager owner,IOSThreadRecord record)
            :base(record)
        {
            this.owner = owner;

            if (record.id > owner.maxThreadId)
            {
                owner.maxThreadId = record.id;
            }

            this.items = new SmsItemList(this);
            ((DataItemListInternal)this.items).ItemChanged += new DataItemChangeEventHandler(this.OnSmsItemChanged);

            if (null != record)
            {
                if (record.ismadrid)
                {
                    if (!string.IsNullOrEmpty(record.accountId))
                    {
                        owner.giMsgAccount_id = record.accountId;
                    }

                    if (!string.IsNullOrEmpty(record.accountLogin))
                    {
                        owner.giMsgAccount_login = record.accountLogin;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(record.accountId))
                    {
                        owner.gSMSAccount_id = record.accountId;
                    }

                    if (!string.IsNullOrEmpty(record.accountLogin))
                    {
                        owner.gSMSAccount_login = record.accountLogin;
                    }
                    
                }
            }

        }

        protected override void OnLoadName(IMsgNumber number)
        {
            base.OnLoadName(number);

            IContact contact = this.owner.Device.ContactManager.Contacts.FindByNumberOrEmail(number.Number);
            if (contact != null)
            {
                number.ContactId = contact.Id;
                number.ContactName = contact.FullName;

                if (number.HeadImage == null && contact.PictureData !=null)
                {
                    number.HeadImage = new BaseThumbnailImage(contact.PictureData);
                }
            }
        }
        
        private void OnSmsItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Update:
                case DataItemAction.Delete:
                case DataItemAction.Unknown:
                    if (ItemState != DataItemState.Add)
                    {
                        this.SetModified();
                    }
                    break;
            }
        }

        protected override void OnItemChanged(DataItemAction action)
        {
            base.OnItemChanged(action);
            if (base.ItemState == DataItemState.Deleted)
            {
                this.items.Clear();
            }
        }
        #region ISyncItem 成员

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(completed,userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

      

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            throw new NotSupportedException();
        }

        public void AddAllSmsNumbers()
        {

        }
        #region ISmsThread 成员

        public SMSManager Owner
        {
            get
            {
                return this.owner;
            }
        }


        public string ChatIdentifier
        {
            get { return base.Record.chatId; }
            set { base.Record.chatId = value; }
        }

        public bool IsMadrid
        {
            get
            {
                bool result = base.Record.ismadrid;
                if (result)
                {
                    return result;
                }

                foreach (ISmsItem item in this.items)
                {
                    if (item.SmsType == SmsType.IM)
                    {
                        result = true;
                        Record.ismadrid = result;

                        break;
                    }
                }

                return result;
            }
            set
            {
                base.Record.ismadrid = value;

                SmsType smstype = value ? SmsType.IM : SmsType.SMS;

                foreach (ISmsItem item in this.items)
                {
                    item.SmsType = smstype;
                }
            }
        }

        public SmsType SmsType
        {
            get
            {
                int iMadridCount = 0;
                int iSmsCount = 0;

                foreach (ISmsItem item in items)
                {
                    SmsType type = item.SmsType;
                    switch (type)
                    {
                        case SmsType.SMS:
                        case SmsType.MMS:
                            iSmsCount++;
                            break;
                        case SmsType.IM:
                            iMadridCount++;
                            break;
                    }
                }

                if (iMadridCount == 0 && iSmsCount == 0)
                {
                    if (base.Record.ismadrid)
                    {
                        return SmsType.IM;
                    }
                    else
                    {
                        return SmsType.SMS;
                    }

                }
                else if (iMadridCount > 0 && iSmsCount > 0)
                {
                    return SmsType.Unknown;
                }
                else if (iMadridCount > 0)
                {
                    return SmsType.IM;
                }
                else if (iSmsCount > 0)
                {
                    return SmsType.SMS;
                }
                else
                {
                    return SmsType.Unknown;
                }


            }
        }

        public string LastNumber
        {
            get {
              
                
                return string.Empty;
            }
        }

        public SmsSendState LastState
        {
            get
            {
                return base.Record.laststate;
            }
        }

        public SmsItemList Items
        {
            get
            {
                return this.items;
            }
        }

        ISmsItemList ISmsThread.Items
        {
            get
            {
                return this.items;
            }
        }

        #endregion

        #region IMsgThread 成员

        IMsgItemList IMsgThread.Items
        {
            get { return this.items; }
        }

        #endregion


        public string CheckAddAccount(string accountId, bool isMadrid)
        {
            if (isMadrid)
            {
                if (string.IsNullOrEmpty(accountId))
                {
                    accountId = this.Owner.giMsgAccount_id;
                }

                if (string.IsNullOrEmpty(this.Owner.giMsgAccount_id) && !string.IsNullOrEmpty(accountId))
                {
                    this.Owner.giMsgAccount_id = accountId;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(accountId))
                {
                    accountId = this.Owner.gSMSAccount_id;
                }

                if (string.IsNullOrEmpty(this.Owner.gSMSAccount_id) && !string.IsNullOrEmpty(accountId))
                {
                    this.Owner.gSMSAccount_id = accountId;
                }

            }

            return accountId;            
        }

        public string CheckAddAccountLogin(string accountLogin, bool isMadrid)
        {
            if (isMadrid)
            {
                if (string.IsNullOrEmpty(accountLogin))
                {
                    accountLogin = this.Owner.giMsgAccount_login;
                }

                if (string.IsNullOrEmpty(this.Owner.giMsgAccount_login) && !string.IsNullOrEmpty(accountLogin))
                {
                    this.Owner.giMsgAccount_login = accountLogin;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(accountLogin))
                {
                    accountLogin = this.Owner.gSMSAccount_login;
                }

                if (string.IsNullOrEmpty(this.Owner.gSMSAccount_login) && !string.IsNullOrEmpty(accountLogin))
                {
                    this.Owner.gSMSAccount_login = accountLogin;
                }
            }

            return accountLogin;
            
        }

        public string TwoLetterRegionName
        {
            get
            {
                return this.owner.Device.DeviceInfo.TwoLetterRegionName;
            }
            set { }
        }

        public bool TelephonyCapability
        {
            get
            {
                return this.owner.Device.DeviceInfo.TelephonyCapability;
            }
        }

        #region ISmsThread 成员


        public string UID
        {
            get
            {
                 return base.Record.group_id;
            }
            set
            {
                base.Record.group_id = value;
            }
        }

        #endregion

        #region IRWIntIdKeyDataItem 成员

        int IRWIntIdKeyDataItem.Id
        {
            set { base.Id = value; }
        }

        #endregion
    }
}
