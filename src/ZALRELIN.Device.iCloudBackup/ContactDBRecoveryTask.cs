using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Merges the deleted rows of the address book into the contact list (filled by the recovery issue).
    /// </summary>
    internal class ContactDBRecoveryTask : AsyncTask
    {
        private ContactManager owner;
        private string dbPath;

        public ContactDBRecoveryTask(ContactManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            return true;
        }
    }
}
