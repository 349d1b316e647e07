using System;
using System.Collections.Generic;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// List of <see cref="Contact">Contacts</see>
    /// </summary>
    class ContactList : DataItemList<Contact, IContact>, IContactList
    {
        #region Private Datas
        private ContactManager owner;
        private iCloudDevice device;
        internal SyncState syncState;
        private static int randomId;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactList"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal ContactList(ContactManager owner, iCloudDevice device)
        {
            this.owner = owner;
            this.device = device;
        }

        #region private methods
        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
            {
                syncState = SyncState.Completed;
            }
            else
            {
                syncState = SyncState.Failed;
            }

            owner.Groups.SetSyncState(syncState);
        }
        #endregion

        /// <summary>
        /// Loads the specified completed.
        /// </summary>
        /// <param name="completed">The completed.</param>
        /// <param name="userState">State of the user.</param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #region IContactList implementations
        /// <summary>
        /// Saves the specified callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userState">Userdefined state</param>
        /// <returns></returns>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        /// <summary>
        /// Saves the specified completed.
        /// </summary>
        /// <param name="completed">The call back entry.</param>
        /// <param name="userState">Userdefined state</param>
        /// <returns></returns>
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        /// <summary>
        /// Finds the by number.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns></returns>
        public IContact FindByNumber(string number)
        {
            IContact unListedContact = null;
            lock (SyncRoot)
            {
                for (int j = this.Count - 1; j >= 0; --j)
                {
                    Contact contact = this[j];
                    foreach (IContactNormalProperty phone in contact.PhoneNumbers)
                    {
                        if (ZALRELIN.Common.PhoneNumberUtils.compare(phone.Value, number, false))
                        {
                            unListedContact = contact;

                            if (!IRecoveryDataItemHelper.IsRecovered(contact))
                                return contact;
                        }
                    }
                }
            }
            return unListedContact;
        }

        public IContact FindByNumberOrEmail(string number)
        {
            IContact unListedContact = null;
            if (IOSUtils.IsEmail(number))
            {
                for (int x = this.Count - 1; x >= 0; --x)
                {
                    Contact contact = this[x];

                    foreach (IContactNormalProperty email in contact.Emails)
                    {
                        if (String.Equals(email.Value, number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            unListedContact = contact;

                            if (!IRecoveryDataItemHelper.IsRecovered(contact))
                                return contact;
                        }
                    }
                }
            }
            else
            {
                for (int j = this.Count - 1; j >= 0; --j)
                {
                    Contact contact = this[j];
                    foreach (IContactNormalProperty phone in contact.PhoneNumbers)
                    {
                        if (ZALRELIN.Common.PhoneNumberUtils.compare(phone.Value, number, false))
                        {
                            unListedContact = contact;

                            if (!IRecoveryDataItemHelper.IsRecovered(contact))
                                return contact;
                        }
                    }
                }
            }
            return unListedContact;
        }

        /// <summary>
        /// Finds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        IContact IContactList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Finds the specified id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public new Contact Find(int id)
        {
            foreach (Contact item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Adds this instance.
        /// </summary>
        /// <returns></returns>
        public IContact Add()
        {
            Contact item = new Contact(owner);
            var random = new Random(Guid.NewGuid().GetHashCode());
            randomId = random.Next();
            item.Id = randomId;
            base.Add(item);
            return item;
        }

        /// <summary>
        /// Adds the specified given name.
        /// </summary>
        /// <param name="givenName">The given name.</param>
        /// <param name="middleName">The middle name.</param>
        /// <param name="familyName">The family name.</param>
        /// <returns></returns>
        public IContact Add(string givenName, string middleName, string familyName)
        {
            IContact item = this.Add();
            item.GivenName = givenName;
            item.MiddleName = middleName;
            item.FamilyName = familyName;
            return item;
        }
        #endregion

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>The owner.</value>
        public ContactManager Owner
        {
            get
            {
                return owner;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Async | MobileSyncMethods.Sync | MobileSyncMethods.RealTime;
            }
        }

        /// <summary>
        /// Gets the state of the sync.
        /// </summary>
        /// <value>The state of the sync.</value>
        public SyncState SyncState
        {
            get { return syncState; }
        }

        internal void SetSyncState(SyncState state)
        {
            syncState = state;
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Delete; }
        }
    }
}
