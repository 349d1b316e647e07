/*
 * Holds one contact account's ID, name, type, kind, sync value, UUID and whether contacts can be
 * added to it. The four-argument constructor fills the ID, name, type and kind and turns CanAdd
 * on, while the empty constructor leaves every field at its default, including CanAdd as false.
 * Clone returns a MemberwiseClone copy of all fields.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class ContactAccount : IContactAccount
    {
        /// <summary>
        /// These three fields are protected so derived classes can set them. Sync has no public
        /// setter, so it keeps whatever a subclass writes, or 0 otherwise.
        /// </summary>
        protected string name = null;
        protected string type = null;
        protected int sync = 0;

        private int id = 0;
        private AccountKind kind = AccountKind.Default;
        private bool canAdd = false;
        private string uuid = null;

        public ContactAccount() { }
        public ContactAccount(int id, string name, string type, AccountKind kind)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            this.kind = kind;
            this.canAdd = true;
        }

        #region IContactAccount メンバー
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public AccountKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        public int Sync
        {
            get { return sync; }
        }

        public bool CanAdd
        {
            get { return canAdd; }
            set { canAdd = value; }
        }

        public string UUID
        {
            get { return uuid; }
            set { uuid = value; }
        }

        #endregion
    }
}
