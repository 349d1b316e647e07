/*
 * Wraps one ContactRecord as a contact whose single-valued properties read and write the record's
 * fields. Multi-valued data is kept in thirteen separate property lists: groups, emails, phone
 * numbers, IM, SIP, addresses, organizations, websites, nicknames, notes, dates, related names and
 * social profiles. The record constructor copies the record's nickname, notes, organization fields
 * and birthday into those lists. Each list's ItemChanged event goes to one handler that marks an
 * unchanged contact as modified, so an edit in any list marks the contact itself. Account id, name
 * and type come from the manager's local account when one exists.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
	partial class Contact : DataItem<ContactRecord>, IContact, IAccount, IMobileItemSync, IContact2
	{
		/// <summary>
		/// Manager that created this contact; GroupProperty.Name reaches the manager's group list
		/// through this field.
		/// </summary>
		ContactManager owner;

		#region construct
		/// <summary>
		/// Builds an empty contact. Every list must exist before HookSubChanged runs, because
		/// hooking casts each field and subscribes to its event, and a list that is still null at
		/// that point would throw.
		/// </summary>
		internal Contact(ContactManager owner)
		{
			this.owner = owner;
			
			// When no local account is available, accountId, AccountName and accountType keep
			// their default values.
			ContactAccount local = owner.Accounts.LocalAccount;
			if (local != null)
			{
				this.accountId = local.ID;
				this.AccountName = local.Name;
				this.accountType = local.Type;
			}

			// Only the group list receives this contact, so each group entry can resolve its name
			// through the owner.
			this.groups = new GroupPropertyList(this);
			this.emails = new NormalPropertyList();
			this.numbers = new NormalPropertyList();
			this.ims = new IMPropertyList();
			this.sip = new NormalPropertyList();
			this.addresses = new AddressPropertyList();
			this.organizations = new OrganizationPropertyList();
			this.websites = new NormalPropertyList();
			this.nicknames = new StringPropertyList();
			this.notes = new StringPropertyList();
			this.dates = new DatePropertyList();	

			this.relatedNames = new NormalPropertyList();
			this.socialProfiles = new IMPropertyList();

			this.HookSubChanged();
		}

		/// <summary>
		/// Subscribes SubItemChanged to all thirteen lists. A list added to the class also needs a
		/// line here, or its edits won't mark the contact modified.
		/// </summary>
		void HookSubChanged()
		{
			//group
			(this.groups as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			//property
			(this.emails as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.numbers as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.ims as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.sip as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.addresses as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.organizations as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.websites as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.nicknames as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.notes as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.dates as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.relatedNames as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
			(this.socialProfiles as DataItemListInternal).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
		}

		/// <summary>
		/// Only Update, Remove and Modify count, and only while the contact is Unchanged. A contact
		/// already in another state, such as newly added, keeps that state rather than being set to
		/// modified. Any other action is ignored.
		/// </summary>
		void SubItemChanged(object sender, DataItemChangeEventArgs e)
		{
			switch (e.Action)
			{
				case DataItemAction.Update:
				case DataItemAction.Remove:
				case DataItemAction.Modify:
					if (this.ItemState == DataItemState.Unchanged)
						this.SetModified();
					break;
			}
		}

		/// <summary>
		/// Builds a contact from a stored record. The chained constructor creates and hooks the
		/// empty lists, then the given record replaces the current one.
		/// </summary>
		internal Contact(ContactManager owner, ContactRecord record)
			: this(owner)
		{
			this.Record = record;

			// AccountName is stored in Record, so the value written by the chained constructor
			// went into the record that was just replaced and must be written again. accountId and
			// accountType are plain fields and simply get the same values again.
			ContactAccount local = owner.Accounts.LocalAccount;
			if (local != null)
			{
				this.accountId = local.ID;
				this.AccountName = local.Name;
				this.accountType = local.Type;
			}

			// Null or empty fields add nothing. Each added entry is accepted at once so it counts
			// as loaded data rather than a new edit.
			if (!string.IsNullOrEmpty(record.nickname))
			{
				StringProperty nickname = new StringProperty(record.nickname);
				this.nicknames.ListAdd(nickname);
				nickname.AcceptChanges();
			}

			if (!string.IsNullOrEmpty(record.notes))
			{
				StringProperty notes = new StringProperty(record.notes);
				this.notes.ListAdd(notes);
				notes.AcceptChanges();
			}

			// One organization entry is made when any of job title, department or company is set;
			// the others may be null. Its name is the string "2", the same text
			// NamedPropertyList.Add(2) would produce. The job title goes into Title.
			if (!string.IsNullOrEmpty(record.jobtitle) || !string.IsNullOrEmpty(record.department) || !string.IsNullOrEmpty(record.companyname))
			{
				OrganizationProperty v = new OrganizationProperty(
					2.ToString(), 
					record.department, record.companyname, record.jobtitle);
				this.organizations.ListAdd(v);
				v.AcceptChanges();
			}

			// DateTime.MinValue means the record has no birthday. Any other value becomes a date
			// entry named "11", with IsBirthDay left false.
			if (record.birthday != DateTime.MinValue)
			{
				DateProperty v = new DateProperty(
					11.ToString(),
					record.birthday);
				this.dates.ListAdd(v);
				v.AcceptChanges();
			}
		}

		#endregion


		#region save
		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return null;
		}

		internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
		{
			return null;
		}

		#endregion

		internal ContactManager Owner
		{
			get { return this.owner; }
		}

		#region props
		/// <summary>
		/// The scalar properties below read and write the current Record directly, so they always
		/// reflect whichever record the constructor installed and keep no copy of their own.
		/// </summary>
		public int Id
		{
			get { return this.Record.Id; }
			set { this.Record.Id = value; }
		}

		public string AccountName
		{
			get { return this.Record.accountname; }
			set { this.Record.accountname = value; }
		}

		public int NameId
		{
			get { return this.Record.nameid; }
			set { this.Record.nameid = value; }
		}

		public string GivenName
		{
			get { return this.Record.firstname; }
			set { this.Record.firstname = value; }
		}

		public string MiddleName
		{
			get { return this.Record.middlename; }
			set { this.Record.middlename = value; }
		}

		public string FamilyName
		{
			get { return this.Record.lastname; }
			set { this.Record.lastname = value; }
		}

		/// <summary>
		/// Goes through the record's FullName property rather than a raw field.
		/// </summary>
		public string FullName
		{
			get { return this.Record.FullName; }
			set { this.Record.FullName = value; }
		}

		public string FormalName
		{
			get { return this.Record.formalname; }
			set { this.Record.formalname = value; }
		}

		public string Picture
		{
			get { return this.Record.picture; }
			set { this.Record.picture = value; }
		}

		/// <summary>
		/// Returns and stores the array reference itself, so later changes to the array's contents
		/// show up in the record.
		/// </summary>
		public byte[] PictureData
		{
			get { return this.Record.image; }
			set { this.Record.image = value; }
		}

		public string RingTone
		{
			get { return this.Record.ringtone; }
			set { this.Record.ringtone = value; }
		}

		public DateTime CreateTime
		{
			get { return this.Record.createTime; }
			set { this.Record.createTime = value; }
		}

		public DateTime ModifiedTime
		{
			get { return this.Record.modifyTime; }
			set { this.Record.modifyTime = value; }
		}

		public string Prefix
		{
			get { return this.Record.prefix; }
			set { this.Record.prefix = value; }
		}

		public string Suffix
		{
			get { return this.Record.suffix; }
			set { this.Record.suffix = value; }
		}

		public string MaidenName
		{
			get { return this.Record.maidenName; }
			set { this.Record.maidenName = value; }
		}

		public string GivenPronunciation
		{
			get { return this.Record.firstnameyomi; }
			set { this.Record.firstnameyomi = value; }
		}

		public string FamilyPronunciation
		{
			get { return this.Record.lastnameyomi; }
			set { this.Record.lastnameyomi = value; }
		}

		public string MiddlePronunciation
		{
			get { return this.Record.middlenameyomi; }
			set { this.Record.middlenameyomi = value; }
		}

		public bool Favorited
		{
			get { return this.Record.favorited; }
			set { this.Record.favorited = value; }
		}
		#endregion

		#region groups
		/// <summary>
		/// Each list is exposed twice, as its concrete type and through IContact or IContact2. Both
		/// return the same instance, so edits through either one raise the same change events.
		/// </summary>
		GroupPropertyList groups;
		public GroupPropertyList Groups
		{
			get { return this.groups; }
		}
		IContactGroupPropertyList IContact.Groups { get { return this.groups; } }
		#endregion

		#region emails
		NormalPropertyList emails;
		public NormalPropertyList Emails
		{
			get { return this.emails; }
		}
		IContactNormalPropertyList IContact.Emails { get { return this.emails; } }
		#endregion

		#region numbers
		NormalPropertyList numbers;
		public NormalPropertyList PhoneNumbers
		{
			get { return this.numbers; }
		}
		IContactNormalPropertyList IContact.PhoneNumbers { get { return this.numbers; } }
		#endregion

		#region ims
		IMPropertyList ims;
		public IMPropertyList IMAddresses
		{
			get { return this.ims; }
		}
		IContactIMPropertyList IContact.IMAddresses { get { return this.ims; } }
		#endregion

		#region addresses
		AddressPropertyList addresses;
		public AddressPropertyList Addresses
		{
			get { return this.addresses; }
		}
		IContactAddressPropertyList IContact.Addresses { get { return this.addresses; } }
		#endregion

		#region organizations
		OrganizationPropertyList organizations;
		public OrganizationPropertyList Organizations
		{
			get { return this.organizations; }
		}
		IContactOrganizationPropertyList IContact.Organizations { get { return this.organizations; } }
		#endregion

		#region websites
		NormalPropertyList websites;
		public NormalPropertyList Websites
		{
			get { return this.websites; }
		}
		IContactNormalPropertyList IContact.Websites { get { return this.websites; } }
		#endregion

		#region nicknames
		StringPropertyList nicknames;
		public StringPropertyList NickNames
		{
			get { return this.nicknames; }
		}
		IContactStringPropertyList IContact.NickNames { get { return this.nicknames; } }
		#endregion

		#region notes
		StringPropertyList notes;
		public StringPropertyList Notes
		{
			get { return this.notes; }
		}
		IContactStringPropertyList IContact.Notes { get { return this.notes; } }
		#endregion

		#region dates
		DatePropertyList dates;
		public DatePropertyList Dates
		{
			get { return this.dates; }
		}
		IContactDatePropertyList IContact.Dates { get { return this.dates; } }
		#endregion

		#region sip
		NormalPropertyList sip;
		public NormalPropertyList Sips
		{
			get { return this.sip; }
		}
		IContactNormalPropertyList IContact.Sips { get { return this.sip; } }
		#endregion

		/// <summary>
		/// Internal key, also stored in the record.
		/// </summary>
		internal string Key
		{
			get { return this.Record.Key; }
			set { this.Record.Key = value; }
		}


		/// <summary>
		/// accountType, accountId and storeType are held on the contact, not in Record, so
		/// replacing Record leaves them untouched. storeType is only set through StoreType and
		/// starts at 0.
		/// </summary>
		string accountType;
		public string AccountType
		{
			get { return this.accountType; }
			set { this.accountType = value; }
		}

		int accountId;
		public int AccountId
		{
			get { return this.accountId; }
			set { this.accountId = value; }
		}

		int storeType;
		public int StoreType
		{
			get { return this.storeType; }
			set { this.storeType = value; }
		}

		#region relatednames
		/// <summary>
		/// Related names and social profiles are reached through IContact2 rather than IContact.
		/// </summary>
		NormalPropertyList relatedNames;
		public NormalPropertyList RelatedNames
		{
			get { return this.relatedNames; }
		}
		IContactNormalPropertyList IContact2.RelatedNames { get { return this.relatedNames; } }
		#endregion

		#region socialProfile
		IMPropertyList socialProfiles;
		public IMPropertyList SocialProfiles
		{
			get { return this.socialProfiles; }
		}
		IContactIMPropertyList IContact2.SocialProfiles { get { return this.socialProfiles; } }
		#endregion
	}
}
