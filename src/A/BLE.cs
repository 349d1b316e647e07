/*
 * Wraps one contact group record for a CKE device, with the record kept in BT, the RLE data of the
 * base class. Both constructors copy the device's current account (device.YT.NHB) onto the group,
 * and most properties read and write BT fields directly. Index and AccountId are kept in this
 * object instead of in BT. Members turns the stored member id strings into PZH objects by looking
 * each one up on the device.
 */
using System;

namespace A
{
	internal class ContactGroup:GTB<RLE>,BAI,FWH,RBI,GZH,GHK
	{
		private CKE device;

		private int index;

		private int accountId;

		internal ContactGroup(CKE device)
		{
			this.device = device;
			ContactAccount account = device.YT.NHB;
			// With no current account, accountId stays 0 and the account name and type are left as
			// they are.
			if (account != null)
			{
				accountId = account.Id;
				AccountName = account.Name;
				AccountType = account.Type;
			}
		}

        internal ContactGroup(CKE device, string name):this(device)
		{
			BT.name = name;
		}

		internal ContactGroup(CKE device, RLE data)
		{
			this.device = device;
			BT = data;
			ContactAccount account = device.YT.NHB;
			if (account != null)
			{
				accountId = account.Id;
				AccountName = account.Name;
				AccountType = account.Type;
			}
		}

        public object Clone()
		{
			// The copy is built through the device constructor, so its AccountId comes from the
			// device's current account rather than from this group; name, id, index, account name
			// and account type are then copied over.
			ContactGroup copy = new ContactGroup(device, Name);
			copy.Id = Id;
			copy.Index = index;
			copy.AccountName = AccountName;
			copy.AccountType = AccountType;
			return copy;
		}

        public AGK Synchronize(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
		{
			return null;
		}

        public CKE Device => device;

        public string RecordId => ((QLE)BT).Z;

        public System.Collections.Generic.List<string> MemberIds => BT.members;

        public PZH[] Members
		{
			get
			{
				System.Collections.Generic.List<PZH> members = new System.Collections.Generic.List<PZH>();
				bool flag = MemberIds != null;
				if(flag)
				{
					System.Collections.Generic.List<string>.Enumerator enumerator = MemberIds.GetEnumerator();
                    while (enumerator.MoveNext()){
                        string memberId = enumerator.Current;
                        // Each id must be a decimal integer: int.Parse throws FormatException on
                        // any other text and ArgumentNullException on a null entry.
                        members.Add((PZH)device.KQ.OD(int.Parse(memberId)));
					}
				}
				return members.ToArray();
			}
		}

        public int Id {
			get
			{
				// Id and RecordId read BT through a cast to QLE, while the other properties use
				// RLE fields.
				return ((QLE)BT).I;
			}
			set
			{
				((QLE)BT).I=value;
			}
		}

		public string Name
		{
			get
			{
				return BT.name;
			}
			set
			{
				BT.name=value;
			}
		}

		public string Identifier
		{
			get
			{
				return BT.I;
			}
			set
			{
				BT.I=value;
			}
		}

		public string AccountName
		{
			get
			{
				return BT.Z;
			}
			set
			{
				BT.Z=value;
			}
		}

		public string AccountType
		{
			get
			{
				return BT.ca;
			}
			set
			{
				BT.ca=value;
			}
		}

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index=value;
            }
        }

		public int AccountId
        {
            get
            {
                return accountId;
            }
            set
            {
                accountId=value;
            }
        }
    }
}
