/*
 * Holds the contact groups of a ContactManager and exposes them through IContactGroupList,
 * advertising read and delete support. New groups are created against the owner and appended.
 * Lookups scan the list linearly, by id or by case-insensitive name. Its SyncState is not set by
 * loading here but copied in through SetSyncState, which ContactList calls after its own load.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// List of <see cref="ContactGroup">Groups</see>
    /// </summary>
    class ContactGroupList : ZALRELIN.Device.Base.DataItemList<ContactGroup, IContactGroup>, IContactGroupList
    {
        #region Private Datas
        ContactManager owner;
        iCloudDevice device;
        SyncState syncState;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactGroupList"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
            // The device is taken from the owner, so the owner's device must already be set when
            // this list is built.
            this.device = owner.Device;
        }

        /// <summary>
        /// Loads the specified callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userState">Userdefined state</param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Completed)
                syncState = SyncState.Completed;
            else
                syncState = SyncState.Failed;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            return Save(allCompleted, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public IContactGroup Add()
        {
            ContactGroup item = new ContactGroup(owner);
            // The new group is bound to the owner and appended before it is returned, so
            // Add(string) can set its name afterwards.
            base.Add(item);
            return item;
        }

        public IContactGroup Add(String name)
        {
            // Creates and appends the group first, then sets its name through the interface.
            IContactGroup item = this.Add();
            item.Name = name;
            return item;
        }

        /// <summary>
        /// Finds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        IContactGroup IContactGroupList.Find(string name)
        {
            return Find(name);
        }

        /// <summary>
        /// Finds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public new ContactGroup Find(string name)
        {
            // new hides the base list's Find. Names compare case-insensitively, so "Family"
            // matches "family", and the first match wins; null is returned when nothing matches.
            foreach (ContactGroup item in this)
            {
                if (String.Compare(item.Name, name, true) == 0)
                    return item;
            }
            return null;
        }

        IContactGroup IContactGroupList.Find(int id)
        {
            return Find(id);
        }

        /// <summary>
        /// Returns the first group whose Id equals id, or null.
        /// </summary>
        public new ContactGroup Find(int id)
        {
            foreach (ContactGroup item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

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
                return MobileSyncMethods.Async | MobileSyncMethods.Sync;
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

        /// <summary>
        /// Lets the contact list push its load outcome here, so groups report the same state as
        /// contacts.
        /// </summary>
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
