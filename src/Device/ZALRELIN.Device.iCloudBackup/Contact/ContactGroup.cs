/*
 * Wraps a GroupRecord as a contact group owned by a ContactManager. Id, name, note and account
 * name and type read and write the record directly, while MemberCount, AccountId and StoreType are
 * kept only in fields. The constructors fill the account id, name and type from the owner's local
 * account when there is one. Members turns the record's string member ids into contacts by parsing
 * each id and asking the owner's contact collection for it.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class ContactGroup : DataItem<GroupRecord>, IContactGroup
    {
        private ContactManager owner;
        private int memberCount = 0;
        private int accountId = 0;
        private int storeType = 0;

        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
            // With no local account, the account id stays 0 and the record's account name and type
            // are left as they were.
            ContactAccount account = owner.Accounts.LocalAccount;
            if (account != null)
            {
                accountId = account.ID;
                AccountName = account.Name;
                AccountType = account.Type;
            }
        }
        internal ContactGroup(ContactManager owner, string name)
            : this(owner)
        {
            Record.name = name;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        internal ContactGroup(ContactManager owner, GroupRecord record)
        {
            this.owner = owner;
            // The given record is assigned before the account fields are written, so a local
            // account overwrites any account name and type the record already held.
            Record = record;
            ContactAccount account = owner.Accounts.LocalAccount;
            if (account != null)
            {
                accountId = account.ID;
                AccountName = account.Name;
                AccountType = account.Type;
            }
        }

        public object Clone()
        {
            // The name constructor first applies the current local account. The lines below then
            // overwrite those values with this group's own account name, type and id, so the copy
            // matches the source.
            ContactGroup copy = new ContactGroup(owner, Name);
            copy.Id = Id;
            copy.MemberCount = memberCount;
            copy.AccountName = AccountName;
            copy.AccountType = AccountType;
            copy.Note = Note;
            copy.Record.members = Record.members;
            copy.AccountId = accountId;
            copy.StoreType = storeType;
            return copy;
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public ContactManager Owner
        {
            get { return owner; }
        }
        public ICollection<string> MemberIds
        {
            get { return base.Record.members; }
        }
        public ICollection<IContact> Members
        {
            get
            {
                List<IContact> list = new List<IContact>();
                if (this.MemberIds != null)
                {
                    foreach (string recordId in MemberIds)
                    {
                        // A member id that is not a decimal integer makes Int32.Parse throw.
                        // Whatever Find returns for an id is added to the list as it is.
                        list.Add(owner.Contacts.Find(Int32.Parse(recordId)));
                    }
                }
                return list;
            }
        }

        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }
        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }
        public string Note
        {
            get { return Record.note; }
            set { Record.note = value; }
        }

        public string AccountName
        {
            get { return Record.accountname; }
            set { Record.accountname = value; }
        }
        public string AccountType
        {
            get { return Record.accounttype; }
            set { Record.accounttype = value; }
        }

        public int MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; }
        }
        public int AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }
        public int StoreType
        {
            get { return storeType; }
            set { storeType = value; }
        }
    }
}
