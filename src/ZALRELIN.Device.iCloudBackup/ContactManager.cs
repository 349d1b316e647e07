/*
 * Owns the contact accounts, groups, contacts and property labels read from an iCloud backup and
 * loads them as one asynchronous task. A load marks the manager Synchronizing and clears accounts,
 * groups and contacts. It then loads accounts, reads the contact database, and optionally scans
 * for deleted contacts using the database path that read produced. EnsureLoad lets other managers
 * trigger this load inside their own task before they rely on contacts. The manager reports itself
 * as read-only, and its sync version combines those of its three loaded lists.
 */
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.iCloudBackup.Contacts;

namespace ZALRELIN.Device.iCloudBackup
{
    class ContactManager : IContactManager
    {
        #region Private Datas
        ContactList contacts;
        ContactGroupList groups;
        ContactAccountList accounts;
        ContactPropertyLabelList labels;
        SyncState syncState;
        iCloudDevice device;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactManager" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public ContactManager(iCloudDevice device)
        {
            // The device is stored before the lists are created because ContactGroupList reads
            // owner.Device in its constructor.
            this.device = device;

            this.accounts = new ContactAccountList(device);
            this.groups = new ContactGroupList(this);
            this.contacts = new ContactList(this, device);
            this.labels = new ContactPropertyLabelList();
        }

        /// <summary>
        /// Ensures the load.
        /// </summary>
        /// <returns></returns>
        public bool EnsureLoad(AsyncTask parentTask)
        {
            // Only the Unknown state triggers a load. While Synchronizing, or after Completed or
            // Failed, true is returned without loading again.
            if (syncState == ZALRELIN.Device.Base.SyncState.Unknown)
            {
                AsyncTask task = GetLoadTask(SyncLoadKind.All, MobileResLoadWay.NormalRes, null, null);
                // Runs the load as a child of the caller's task and returns that task's result.
                return parentTask.ExecuteTask(task);
            }
            return true;
        }

        #region IMobileResManager implementations
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return Load(MobileResLoadWay.NormalRes, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            // Starts the load task at once and hands it back to the caller. The two-argument
            // overload passes NormalRes.
            return GetLoadTask(SyncLoadKind.All, loadWay, completed, userState).Start(ExpectTaskState.Ready);
        }

        public AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask<SyncLoadKind, MobileResLoadWay>(string.Empty, this.OnLoadWorker, loadKind, loadWay, completed, userState);
        }

        private bool OnLoadWorker(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            syncState = ZALRELIN.Device.Base.SyncState.Synchronizing;

            // Labels are not cleared; only the three lists that the load refills are emptied.
            this.accounts.Clear();
            this.groups.ListClear();
            this.contacts.ListClear();

            bool ret = false;

            // Two steps are counted: the accounts load, then the contact database read.
            task.StepCount = 2;
            ret = task.ExecuteTask(this.accounts.GetLoadTask(null, null));
            task.IncStep();

            LoadContactDBTask contactDBTask = new LoadContactDBTask(this);
            // The task call sits before && so the contact database is read even when the accounts
            // load failed. ret is true only if both succeed.
            ret = task.ExecuteTask(contactDBTask) && ret;

            if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.Deleted))
            {
                // This scan needs the AddressDBPath set by the contact database task, so it must
                // follow that task. Its result does not change ret.
                task.ExecuteTask(new ContactDBRecoveryTask(this, contactDBTask.AddressDBPath));
            }

            if (ret)
            {
                syncState = ZALRELIN.Device.Base.SyncState.Completed;
            }
            else
            {
                syncState = ZALRELIN.Device.Base.SyncState.Failed;
            }

            return ret;
        }

        public IAsyncTask LoadCount(SyncCompletedHandler callback)
        {
            return null;
        }

        public ZALRELIN.Device.Base.IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region IMobileResManager implementations
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public iCloudDevice Device
        {
            get { return device; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            // Sum of the three lists' versions, so a change in any one of them changes the total.
            get { return this.accounts.SyncVersion + this.groups.SyncVersion + this.contacts.SyncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Delete; }
        }
        #endregion

        #region IContactManager implementations
        /// <summary>
        /// Gets the capacitabibities.
        /// </summary>
        /// <value>The capacitabibities.</value>
        public ContactCapacitabilities Capacitabibities
        {
            get
            {
                // Find plus the three No flags marks contacts as searchable but not creatable,
                // deletable or savable.
                return (ContactCapacitabilities.Find
                    | ContactCapacitabilities.NoCreation 
                    | ContactCapacitabilities.NoDelete 
                    | ContactCapacitabilities.NoSave);
            }
        }

        /// <summary>
        /// Gets the accounts.
        /// </summary>
        /// <value>The accounts.</value>
        public ContactAccountList Accounts
        {
            get
            {
                return accounts;
            }
        }

        /// <summary>
        /// The explicit interface properties return the same instances as the typed ones.
        /// </summary>
        IContactAccountList IContactManager.Accounts
        {
            get
            {
                return accounts;
            }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public ContactGroupList Groups
        {
            get
            {
                return groups;
            }
        }

        IContactGroupList IContactManager.Groups
        {
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// Gets the contacts.
        /// </summary>
        /// <value>The contacts.</value>
        public ContactList Contacts
        {
            get
            {
                return contacts;
            }
        }

        IContactList IContactManager.Contacts
        {
            get
            {
                return contacts;
            }
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public ContactPropertyLabelList Labels
        {
            get
            {
                return labels;
            }
        }

        IContactPropertyLabelList IContactManager.Labels
        {
            get
            {
                return labels;
            }
        }
        #endregion
    }
}
