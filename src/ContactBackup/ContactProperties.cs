/*
 * Defines the contact's sub-item types and the lists that hold them. Each property is a thin
 * wrapper over a ContactRecord record, exposing its fields under interface names. The types are
 * layered: Property adds id, owner id and cloning, NamedProperty adds a name and label, and
 * NormalProperty adds a value and primary flag. The lists follow the same layering: PropertyList
 * creates items and finds them by id, NamedPropertyList adds lookup and creation by name or
 * numeric label, and the typed lists add value-taking Add overloads and id renumbering. Contact
 * owns one list of each kind and listens to their change events.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
	partial class Contact
	{
		#region property interface
		/// <summary>
		/// Base for every contact sub-item. T must be a property record type with a public
		/// parameterless constructor.
		/// </summary>
		internal class Property<T> : DataItem<T>, IContactProperty, ICloneable where T : ContactRecord.PropertyRecord, new()
		{
			public Property() { }
			public Property(T record)
			{
				this.Record = record;
			}

			#region IContactProperty Members

			public int Id
			{
				get { return this.Record.Id; }
				set { this.Record.Id = value; }
			}

			public string OwnerId
			{
				get { return this.Record.ownerId; }
				set { this.Record.ownerId = value; }
			}

			#endregion

			/// <summary>
			/// Copies by replacing this item's record with the source record's Clone, cast to T.
			/// State kept outside the record, such as DateProperty.IsBirthDay or
			/// GroupProperty.owner, is not copied.
			/// </summary>
			public virtual void Assign(Property<T> source)
			{
				this.Record = (T)source.Record.Clone();
			}

			/// <summary>
			/// Creates an instance of the runtime type through its parameterless constructor, then
			/// lets Assign fill it. Every subclass therefore needs a public parameterless
			/// constructor, or CreateInstance throws.
			/// </summary>
			public virtual object Clone()
			{
				Property<T> obj = (Property<T>)Activator.CreateInstance(this.GetType());
				obj.Assign(this);
				return obj;
			}
		}

		internal class NamedProperty<T> : Property<T>, INamedProperty where T : ContactRecord.NamedPropertyRecord, new()
		{
			public NamedProperty() { }
			public NamedProperty(T record)
				: base(record) { }

			#region INamedProperty Members

			public string Name
			{
				get { return this.Record.name; }
				set { this.Record.name = value; }
			}

			public string LabelName
			{
				get { return this.Record.label; }
				set { this.Record.label = value; }
			}

			#endregion
		}

		internal class NormalProperty<T> : NamedProperty<T>, IContactNormalProperty where T : ContactRecord.NormalPropertyRecord, new()
		{
			public NormalProperty() { }
			public NormalProperty(T record)
				: base(record) { }

			#region IContactNormalProperty Members

			public string Value
			{
				get { return this.Record.value; }
				set { this.Record.value = value; }
			}

			public int Primary
			{
				get { return this.Record.primary; }
				set { this.Record.primary = value; }
			}

			#endregion
		}

		internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>
		{
			public NormalProperty() { }

			/// <summary>
			/// This constructor, like the others below that set fields, writes into this.Record
			/// without assigning one. It therefore depends on the base class having created a
			/// default record.
			/// </summary>
			public NormalProperty(int id, string name, string value)
			{
				this.Record.Id = id;
				this.Record.name = name;
				this.Record.value = value;
			}

			public NormalProperty(ContactRecord.NormalPropertyRecord record)
				: base(record) { }
		}

		internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IContactStringProperty
		{
			public StringProperty() { }
			public StringProperty(ContactRecord.StringPropertyRecord record)
				: base(record) { }
			public StringProperty(string value)
			{
				this.Record.value = value;
			}

			#region IContactStringProperty Members

			public string Value
			{
				get { return this.Record.value; }
				set { this.Record.value = value; }
			}

			#endregion
		}

		internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty
		{
			internal Contact owner;

			public GroupProperty() { }
			public GroupProperty(ContactRecord.GroupPropertyRecord record)
				: base(record) { }
			/// <summary>
			/// Only this constructor sets owner. The others leave it null until
			/// GroupPropertyList.Add fills it in, and Name needs it.
			/// </summary>
			public GroupProperty(Contact owner)
			{
				this.owner = owner;
			}


			#region IContactGroupProperty Members

			public int GroupId
			{
				get { return this.Record.GroupId; }
				set { this.Record.GroupId = value; }
			}

			public string Name
			{
				// Looks up GroupId in the owning contact's manager. An id with no matching group
				// yields an empty string rather than null. Throws if owner was never set.
				get
				{
					IContactGroup group = this.owner.owner.Groups.Find(this.GroupId);
					if (group != null)
						return group.Name;

					return string.Empty;
				}
			}
			#endregion
		}

		internal class IMAddressProperty : NamedProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty
		{
			public IMAddressProperty() { }
			/// <summary>
			/// The value is stored in the record's user field, which Value also reads.
			/// </summary>
			public IMAddressProperty(string name, string value)
			{
				this.Record.name = name;
				this.Record.user = value;
			}
			public IMAddressProperty(ContactRecord.IMAddressPropertyRecord record)
				: base(record) { }


			#region IContactIMProperty Members

			public string ServiceProvider
			{
				get { return this.Record.service; }
				set { this.Record.service = value; }
			}

			public string Value
			{
				get { return this.Record.user; }
				set { this.Record.user = value; }
			}

			public int Primary
			{
				get { return this.Record.primary; }
				set { this.Record.primary = value; }
			}

			#endregion
		}

		internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty
		{
			public AddressProperty() { }
			public AddressProperty(ContactRecord.AddressPropertyRecord record)
				: base(record) { }
			public AddressProperty(string name)
			{
				this.Record.name = name;
			}

			#region IAddressProperty Members

			public string Country
			{
				get { return this.Record.country; }
				set { this.Record.country = value; }
			}

			/// <summary>
			/// Province maps to the record's state field.
			/// </summary>
			public string Province
			{
				get { return this.Record.state; }
				set { this.Record.state = value; }
			}

			public string City
			{
				get { return this.Record.city; }
				set { this.Record.city = value; }
			}

			public string SubLocality
			{
				get { return this.Record.sublocality; }
				set { this.Record.sublocality = value; }
			}

			public string Street
			{
				get { return this.Record.street; }
				set { this.Record.street = value; }
			}

			public string Address
			{
				get { return this.Record.address; }
				set { this.Record.address = value; }
			}

			public string PostalCode
			{
				get { return this.Record.postcode; }
				set { this.Record.postcode = value; }
			}

			public string POBox
			{
				get { return this.Record.pobox; }
				set { this.Record.pobox = value; }
			}

			public string ExtendedData
			{
				get { return this.Record.extendedData; }
				set { this.Record.extendedData = value; }
			}

			public string CountryCode
			{
				get { return this.Record.countrycode; }
				set { this.Record.countrycode = value; }
			}

			#endregion
		}

		internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty
		{
			public OrganizationProperty() { }
			public OrganizationProperty(ContactRecord.OrganizationPropertyRecord record)
				: base(record) { }
			/// <summary>
			/// This overload leaves department unset.
			/// </summary>
			public OrganizationProperty(string name, string company, string title)
			{
				this.Record.name = name;
				this.Record.company = company;
				this.Record.title = title;
			}
			/// <summary>
			/// jobtitle is stored in title, so it is read back through Title; the separate Job
			/// field stays unset.
			/// </summary>
			public OrganizationProperty(string name, string department, string company, string jobtitle)
			{
				this.Record.name = name;
				this.Record.department = department;
				this.Record.company = company;
				this.Record.title = jobtitle;
			}

			#region IOrganizationProperty Members

			public string Company
			{
				get { return this.Record.company; }
				set { this.Record.company = value; }
			}

			public string Department
			{
				get { return this.Record.department; }
				set { this.Record.department = value; }
			}

			public string Job
			{
				get { return this.Record.job; }
				set { this.Record.job = value; }
			}

			public string Title
			{
				get { return this.Record.title; }
				set { this.Record.title = value; }
			}

			public string Symbol
			{
				get { return this.Record.symbol; }
				set { this.Record.symbol = value; }
			}

			public string CompanyPronunciation
			{
				get { return this.Record.pronunciation; }
				set { this.Record.pronunciation = value; }
			}

			public string OfficeLocation
			{
				get { return this.Record.officelocation; }
				set { this.Record.officelocation = value; }
			}

			#endregion
		}

		internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty
		{
			public DateProperty() { }
			public DateProperty(ContactRecord.DatePropertyRecord record)
			{
				this.Record = record;
			}
			public DateProperty(string name, DateTime value)
			{
				this.Record.name = name;
				this.Record.value = value;
			}

			#region IContactDateProperty Members

			public DateTime Value
			{
				get { return this.Record.value; }
				set { this.Record.value = value; }
			}

			/// <summary>
			/// Kept on the item, not in the record, so it starts false and is not carried over by
			/// Clone or Assign.
			/// </summary>
			bool isBirthDay;
			public bool IsBirthDay
			{
				get { return this.isBirthDay; }
				set { this.isBirthDay = value; }
			}

			#endregion
		}

		/// <summary>
		/// Base list for properties. T is the concrete item type that Add creates, and TI is the
		/// interface handed out to callers.
		/// </summary>
		internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactProperty
		{
			protected Contact owner;

			public PropertyList() { }
			public PropertyList(Contact owner)
				: this()
			{
				this.owner = owner;
			}
			/// <summary>
			/// Copies another collection. Each entry is cloned through ICloneable, so an entry that
			/// doesn't implement it throws InvalidCastException. AcceptChanges runs after all
			/// copies are added, so the copied entries don't count as edits.
			/// </summary>
			public PropertyList(IEnumerable<TI> collection) : this()
			{
				foreach (IContactProperty v in collection)
				{
					TI value = (TI)((ICloneable)v).Clone();
					this.Add(value);
				}

				this.AcceptChanges();
			}

			/// <summary>
			/// Creates T through its parameterless constructor and adds it. The method is virtual
			/// so GroupPropertyList can set the owner on each new item.
			/// </summary>
			public virtual new T Add()
			{
				T t = (T)Activator.CreateInstance(typeof(T));
				this.Add(t);
				return t;
			}

			#region IContactPropertyList<TI> Members

			TI IContactPropertyList<TI>.Add()
			{
				return this.Add() as TI;
			}

			TI IContactPropertyList<TI>.Find(int id)
			{
				return this.Find(id);
			}

			#endregion

			/// <summary>
			/// Linear scan that returns the first item with that id, or null. With duplicate ids,
			/// the earliest item wins.
			/// </summary>
			public new T Find(int id)
			{
				foreach (T v in this)
				{
					if (v.Id == id)
						return v;
				}
				return null;
			}
		}

		internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList
		{
			public GroupPropertyList(Contact owner) : base(owner) { }

			/// <summary>
			/// Hides the base Add so every group entry added through this list gets this list's
			/// contact as owner, which GroupProperty.Name needs.
			/// </summary>
			public new void Add(GroupProperty item)
			{
				item.owner = this.owner;
				base.Add(item);
			}

			public override GroupProperty Add()
			{
				GroupProperty item = base.Add();
				item.owner = this.owner;
				return item;
			}

			#region IContactGroupPropertyList Members

			/// <summary>
			/// Adds the group even if it is already listed; call Contains first to keep one entry
			/// per group.
			/// </summary>
			public IContactGroupProperty Add(int groupid)
			{
				GroupProperty group = new GroupProperty(this.owner);
				group.GroupId = groupid;
				this.Add(group);
				return group;
			}

			public new bool Contains(int groupid)
			{
				foreach (GroupProperty p in this)
				{
					if (p.GroupId == groupid)
						return true;
				}
				return false;
			}

			#endregion
		}

		internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
			where T : class, TI, new()
			where TI : class, INamedProperty
		{
			/// <summary>
			/// Uses an exact, case-sensitive comparison and returns the first match, or null.
			/// </summary>
			public TI FindByName(string name)
			{
				foreach (T p in this)
				{
					if (p.Name == name)
						return p;
				}
				return null;
			}

			#region INamedPropertyList<TI> Members
			public TI Add(string name)
			{
				TI obj = base.Add();
				obj.Name = name;
				return obj;
			}
			/// <summary>
			/// A numeric label is stored as its decimal string; for example, 11 becomes the name
			/// "11", matching the birthday entry Contact creates.
			/// </summary>
			public TI Add(int labelId)
			{
				return Add(labelId.ToString());
			}
			TI INamedPropertyList<TI>.Add(string name)
			{
				return Add(name);
			}
			TI INamedPropertyList<TI>.Add(int labelId)
			{
				return Add(labelId);
			}
			#endregion
		}

		internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
			where T : class, TI, new()
			where TI : class, IContactNormalProperty
		{
			/// <summary>
			/// For example, Add(3, "x") calls Add("3"), which creates the item and names it "3",
			/// then sets Value to "x".
			/// </summary>
			public TI Add(string name, string value)
			{
				TI v = Add(name);
				v.Value = value;
				return v;
			}
			public TI Add(int labelId, string value)
			{
				return Add(labelId.ToString(), value);
			}
		}

		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList
		{
		}

		internal class IMPropertyList : NormalPropertyList<IMAddressProperty, IContactIMProperty>, IContactIMPropertyList
		{
			#region IContactIMPropertyList Members

			/// <summary>
			/// Gives the entry that has oldid the id newid. Does nothing if no entry has oldid. It
			/// does not check whether newid is already in use; if it is, Find then returns the
			/// earlier of the two entries.
			/// </summary>
			public void UpdateId(int oldid, int newid)
			{
				IMAddressProperty v = this.Find(oldid);
				if (v != null)
					v.Id = newid;
			}

			#endregion
		}

		internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
		{
			#region IContactAddressPropertyList Members

			public void UpdateId(int oldid, int newid)
			{
				AddressProperty v = this.Find(oldid);
				if (v != null)
					v.Id = newid;
			}

			#endregion
		}

		internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList
		{
			#region IContactStringPropertyList Members

			/// <summary>
			/// Wraps the string in a new StringProperty and adds it to the list.
			/// </summary>
			public IContactStringProperty Add(string value)
			{
				StringProperty v = new StringProperty(value);
				this.Add(v);
				return v;
			}

			/// <summary>
			/// Same renumbering rule as IMPropertyList.UpdateId: no effect when oldid is absent,
			/// and no check for a clash with newid.
			/// </summary>
			public void UpdateId(int oldid, int newid)
			{
				StringProperty v = this.Find(oldid);
				if (v != null)
					v.Id = newid;
			}

			#endregion
		}

		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
		{
			#region IContactOrganizationPropertyList Members

			/// <summary>
			/// Uses the three-argument constructor, so department stays unset on entries added
			/// here.
			/// </summary>
			public IOrganizationProperty Add(string name, string company, string title)
			{
				OrganizationProperty v = new OrganizationProperty(name, company, title);
				this.Add(v);
				return v;
			}

			public IOrganizationProperty Add(int labelId, string company, string title)
			{
				return this.Add(labelId.ToString(), company, title);
			}

			public void UpdateId(int oldid, int newid)
			{
				OrganizationProperty v = this.Find(oldid);
				if (v != null)
					v.Id = newid;
			}

			#endregion
		}

		internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList
		{
			#region IContactDatePropertyList Members

			/// <summary>
			/// The name is the label; for example, Add(11, date) names the entry "11". IsBirthDay
			/// stays false.
			/// </summary>
			public IContactDateProperty Add(string name, DateTime value)
			{
				IContactDateProperty v = new DateProperty(name, value);
				this.Add(v);
				return v;
			}

			public IContactDateProperty Add(int labelId, DateTime value)
			{
				return this.Add(labelId.ToString(), value);
			}

			public void UpdateId(int oldid, int newid)
			{
				DateProperty v = this.Find(oldid);
				if (v != null)
					v.Id = newid;
			}

			#endregion
		}
		#endregion
	}
}
