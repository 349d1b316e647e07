using System;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Merges the deleted rows of the address book (ABPerson) into the contact list, marked recovered.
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
            IOSDBRecover.ScanFile<DRContact>(dbPath, "ABPerson", OnScanItem, IOSDBRecover.ScanType.Deleted);
            return true;
        }

        private void OnScanItem(DRContact item, int percent)
        {
            Contact contact = new Contact(owner);
            item.Fill(contact);
            owner.Contacts.ListAdd(contact);
            contact.AcceptChanges();
            OnProgress(percent);
        }

        /// <summary>A row of ABPerson; the numbers and e-mails are in ABMultiValue, keyed by the row id a deleted row has lost.</summary>
        private class DRContact : DREntity
        {
            public void Fill(Contact contact)
            {
                contact.Record.IsRecovered = Deleted;
                contact.GivenName = GetString("First");
                contact.MiddleName = GetString("Middle");
                contact.FamilyName = GetString("Last");
                contact.Record.companyname = GetString("Organization");
            }
        }
    }
}
