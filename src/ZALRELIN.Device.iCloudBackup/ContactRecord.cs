using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class ContactRecord : ZALRELIN.Device.Recovery.IRecoveryDataItem
    {
        public bool IsRecovered { get; set; }
        public int Id;
        public string Key;
        public string accountname;
        public int nameid;
        public string formalname;
        public string picture;
        public string ringtone;
        public DateTime createTime;
        public DateTime modifyTime;
        public string maidenName;
        public bool favorited;
        string fullname;

        public string FullName
        {
            get
            {
                if (fullname != null)
                    return fullname;
                List<string> names = new List<string>();
                foreach (string name in new string[] { firstname, middlename, lastname })
                {
                    if (!string.IsNullOrEmpty(name))
                        names.Add(name);
                }
                return string.Join(" ", names.ToArray());
            }
            set { fullname = value; }
        }

        public class PropertyRecord : DataRecord
        {
            public int Id;
            public string ownerId;
            public string Key;

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        public class NamedPropertyRecord : PropertyRecord
        {
            public string name;
            public string label;
        }

        public class NormalPropertyRecord : NamedPropertyRecord
        {
            public string value;
            public int primary;
        }

        public class StringPropertyRecord : PropertyRecord
        {
            public string value;
        }

        public class GroupPropertyRecord : PropertyRecord
        {
            public int GroupId;
        }

        public class IMAddressPropertyRecord : NamedPropertyRecord
        {
            public string user;
            public string service;
            public int primary;
        }

        public class AddressPropertyRecord : NamedPropertyRecord
        {
            public string country;
            public string state;
            public string city;
            public string sublocality;
            public string street;
            public string address;
            public string postcode;
            public string pobox;
            public string extendedData;
            public string countrycode;
        }

        public class OrganizationPropertyRecord : NamedPropertyRecord
        {
            public string company;
            public string department;
            public string job;
            public string title;
            public string symbol;
            public string pronunciation;
            public string officelocation;
        }

        public class DatePropertyRecord : NamedPropertyRecord
        {
            public DateTime value;
        }
    }

    class GroupRecord : DataRecord
    {
        public int Id;
        public string Key;
        public string name;
        public string note;
        public string accountname;
        public string accounttype;
        public List<string> members;
    }
}
