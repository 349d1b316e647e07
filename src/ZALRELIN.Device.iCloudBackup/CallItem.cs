using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 单条通话记录
    /// </summary>
    class CallItem : BaseCalllog<BaseCalllogRecord>, ICallItem
    {
        #region Private Datas
        private CallLogManager owner;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CallItem"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CallItem(CallLogManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CallItem"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="record">The record.</param>
        public CallItem(CallLogManager owner, BaseCalllogRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CallItem"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CallItem(CallLogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            this.owner = owner;
            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.extcalltype = ExtCallType.Normal;
        }

        #region ICall implementations
        public override ZALRELIN.Device.Base.IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region Override methods
        protected override void OnLoadName(IMsgNumber number)
        {
            base.OnLoadName(number);
            IContact contact = owner.Device.ContactManager.Contacts.FindByNumberOrEmail(number.Number);
            if (contact != null)
            {
                number.ContactId = contact.Id;
                number.ContactName = contact.FullName;
                if (number.HeadImage == null && contact.PictureData != null)
                {
                    number.HeadImage = new ZALRELIN.Device.Base.BaseThumbnailImage(contact.PictureData);
                }
            }
        }
        #endregion
    }
}
