/*
 * Defines the records exchanged during an iCloud-backed sync (contacts, their fields, group
 * members, SMS groups), lookup tables that map RecordType values to and from localized label
 * strings, and a device object that stands for the cloud account. Every record draws a random
 * integer ID when constructed. Its string UniqueID is either a stored value or a string that the
 * subclass formats from its numeric fields, and assigning UniqueID makes the subclass parse those
 * fields back out. The label helpers fill their dictionaries once, in static constructors, and
 * only read them afterwards. A device sync runs through an async result: the first sync fills
 * hardware info, the device is then marked synced, and SyncCompleted is raised.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using WUL.Localization;
using System.Data.SQLite;
using ZALRELIN.Tasks;
using ZALRELIN.Device;
using ZALRELIN.Utility;
using ZALRELIN.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Base for all sync records. It keeps a numeric device ID and a cached string ID, and leaves
    /// each subclass to define how the string maps to and from its numeric fields.
    /// </summary>
    abstract class RecordBase : IdentifiableBase, ISerializableXml
    {
        [XmlIgnore]
        protected int deviceRecordID;
        [XmlIgnore]
        string uniqueID;
        public RecordBase()
        {
            // Seeding from a fresh GUID hash gives each instance its own seed, so records built
            // back to back do not draw from identical sequences. Next() yields a non-negative
            // value below Int32.MaxValue.
            Random random = new Random(Guid.NewGuid().GetHashCode());
            deviceRecordID = random.Next();
            // Because this field is filled at construction, the getter below uses GetUniqueID only
            // after the field has been set to null or empty.
            uniqueID = Guid.NewGuid().ToString(Lang.Get(7896));
        }
        [XmlIgnore]
        public int DeviceRecordID { get { return deviceRecordID; } set { deviceRecordID = value; } }
        [XmlIgnore]
        public string UniqueID
        {
            get
            {
                // A stored non-empty string wins. Otherwise the ID is rebuilt from the subclass's
                // numeric fields.
                if (!string.IsNullOrEmpty(uniqueID))
                    return uniqueID;
                return GetUniqueID();
            }
            set
            {
                // Both steps always run. Setting an empty or null value clears the cache, so later
                // reads come from GetUniqueID, using whatever fields SetUniqueID managed to parse
                // or left unchanged.
                uniqueID = value;
                SetUniqueID(value);
            }
        }
        /// <summary>
        /// Subclasses parse an ID string into their fields. Unparseable parts must leave or zero
        /// the fields, not throw.
        /// </summary>
        public abstract void SetUniqueID(string value);
        /// <summary>
        /// Subclasses format their numeric fields into an ID string. This must round-trip with
        /// SetUniqueID for the same record.
        /// </summary>
        public abstract string GetUniqueID();
    }

    /// <summary>
    /// SMS group record. Only name and members (plus inherited serialized data) reach the XML; the
    /// Apple-side identifiers are kept in memory only.
    /// </summary>
    class SMSGroupRecord : RecordBase
    {
        public string name;
        [XmlIgnore]
        public string appleGUID;
        [XmlIgnore]
        public string appleGroupID;
        [XmlIgnore]
        public string threadIdentifier;
        public List<string> members = new List<string>();
        public SMSGroupRecord() { }
        public override void SetUniqueID(string value)
        {
            // The record ID is taken from the second '/'-separated segment. For example "x/42"
            // sets the ID to 42, "x/abc" sets it to 0, and "42" alone has one part and leaves the
            // ID unchanged.
            string[] parts = value.Split('/');
            if (parts.Length > 1)
                Int32.TryParse(parts[1], out deviceRecordID);
        }
        /// <summary>
        /// Formats deviceRecordID through a localized pattern, so it is the counterpart of
        /// SetUniqueID only as far as that pattern puts the ID after the first '/'.
        /// </summary>
        public override string GetUniqueID() { return string.Format(Lang.Get(7899), deviceRecordID); }
    }

    partial class ContactRecord : RecordBase
    {
        /// <summary>
        /// XmlElement names override the field names in the serialized XML. Fields without the
        /// attribute serialize under their own names.
        /// </summary>
        [XmlElement("first name")]
        public string firstname;
        [XmlElement("middle name")]
        public string middlename;
        [XmlElement("last name")]
        public string lastname;
        public string nickname;
        [XmlElement("title")]
        public string prefix;
        public string suffix;
        [XmlElement("job title")]
        public string jobtitle;
        [XmlElement("company name")]
        public string companyname;
        public string department;
        [XmlElement("last name yomi")]
        public string lastnameyomi;
        [XmlElement("first name yomi")]
        public string firstnameyomi;
        [XmlElement("middle name yomi")]
        public string middlenameyomi;
        public string notes;
        /// <summary>
        /// XmlSerializer omits this element when the field equals the declared default, so an unset
        /// birthday is left out of the output.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime birthday;
        [XmlElement("display as company")]
        public string displayascompany;
        public byte[] image;
        public ContactRecord() { }
        /// <summary>
        /// The whole string must be an integer. "17" gives 17, while any non-numeric text sets the
        /// ID to 0.
        /// </summary>
        public override void SetUniqueID(string value) { Int32.TryParse(value, out deviceRecordID); }
        public override string GetUniqueID() { return string.Format(Lang.Get(7918), deviceRecordID); }
    }

    /// <summary>
    /// Contact as stored in the address book. It adds database-side identifiers and save dates, all
    /// excluded from XML, so serialized output matches ContactRecord.
    /// </summary>
    class ContactAddressBookRecord : ContactRecord
    {
        [XmlIgnore]
        public string addresszId;
        [XmlIgnore]
        public string MESKeys;
        [XmlIgnore]
        public string immutable;
        [XmlIgnore]
        public int storeID;
        [XmlIgnore]
        public string changeTags;
        [XmlIgnore]
        public string externalIdentifier;
        [XmlIgnore]
        public DateTime firstSaveDate;
        [XmlIgnore]
        public DateTime lastSaveDate;
        [XmlIgnore]
        public bool additionalDataStored;
        public ContactAddressBookRecord() { }
        /// <summary>
        /// The setter does not store a search name. It writes addresszId, which the getter passes
        /// to the helper together with the name parts in first-last order, so reading back is not
        /// guaranteed to return the assigned string.
        /// </summary>
        public string SearchName
        {
            get { return ContactNameHelper.BuildSearchName(addresszId, firstname, middlename, lastname, prefix, suffix, true, NameOrder.FirstLast); }
            set { addresszId = value; }
        }
        /// <summary>
        /// Base for contact sub-items. Its ID has three '/'-separated parts: contact ID,
        /// addresszId, record ID.
        /// </summary>
        public class GroupMemberRecord : RecordBase
        {
            [XmlIgnore]
            public string addresszId;
            [XmlIgnore]
            public int contactID;
            public string[] contact;
            public GroupMemberRecord() { }
            public override void SetUniqueID(string value)
            {
                string[] ids = value.Split('/');
                // Only exactly three parts are accepted. "7/abc/12" sets contactID 7, addresszId
                // "abc" and deviceRecordID 12; any other count leaves all three fields as they
                // were.
                if (ids.Length == 3)
                {
                    Int32.TryParse(ids[0], out contactID);
                    addresszId = ids[1];
                    Int32.TryParse(ids[2], out deviceRecordID);
                }
            }
            /// <summary>
            /// Rebuilds the three-part ID from the same fields SetUniqueID fills, through a
            /// localized pattern.
            /// </summary>
            public override string GetUniqueID() { return string.Format(Lang.Get(2300), contactID, addresszId, deviceRecordID); }
        }
        public class GroupMemberBasic : GroupMemberRecord
        {
            /// <summary>
            /// Position of the member within its list, kept in memory only.
            /// </summary>
            [XmlIgnore]
            public int index;
            public GroupMemberBasic() { }
        }
        public class GroupMember : GroupMemberRecord
        {
            public string value;
            public GroupMember() { }
        }
        public class ContactBase : GroupMemberRecord
        {
            /// <summary>
            /// type and label are serialized; MESKey is not.
            /// </summary>
            public string type;
            public string label;
            [XmlIgnore]
            public string MESKey;
            public ContactBase() { }
        }
        public class Number : ContactBase
        {
            /// <summary>
            /// index is excluded from XML, so ordering must be restored from elsewhere after
            /// deserialization.
            /// </summary>
            public string value;
            [XmlIgnore]
            public int index;
            public Number() { }
        }
        public class InstantMessage : ContactBase
        {
            public string user;
            public string service;
            [XmlIgnore]
            public int index;
            public InstantMessage() { }
        }
        public class Date : ContactBase
        {
            /// <summary>
            /// As with birthday, the serializer omits this element when the value equals the
            /// declared default.
            /// </summary>
            [DefaultValue(typeof(DateTime), "")]
            public DateTime value;
            public Date() { }
        }
        public class Address : ContactBase
        {
            public string address;
            public string country;
            public string state;
            public string city;
            public string street;
            /// <summary>
            /// Serialized under the spaced element name; the search key and street copies below
            /// stay in memory only.
            /// </summary>
            [XmlElement("postal code")]
            public string postcode;
            [XmlIgnore]
            public string ABPersonSearchkey;
            [XmlIgnore]
            public string ABPersonStreet;
            public Address() { }
        }
        /// <summary>
        /// Every field declared here is excluded from XML, so only inherited data such as type,
        /// label and contact is serialized.
        /// </summary>
        public class EMail : ContactBase
        {
            [XmlIgnore]
            public string emailAddress;
            [XmlIgnore]
            public string ABPersonSearchkey;
            [XmlIgnore]
            public string ABPersonValueCompositeName;
            [XmlIgnore]
            public string ABPersonValueCompositeNamePrefix;
            [XmlIgnore]
            public string ABPersonValueCompositeNameSuffix;
            [XmlIgnore]
            public string ABPersonFirstSortSection;
            [XmlIgnore]
            public string ABPersonSecondSortSection;
            public EMail()
            {
                // The base constructor has already set a random ID. This replaces it with a second
                // independent draw from a freshly seeded generator.
                deviceRecordID = new Random(Guid.NewGuid().GetHashCode()).Next();
            }
        }

    }

    /// <summary>
    /// Two-way tables between RecordType values and localized label strings. One set covers the ten
    /// sync-excluded labels, one holds display names, and one gives an additional label per
    /// excluded type.
    /// </summary>
    static class AddressBookLabelUtil
    {
        private static Dictionary<string, RecordType> s_excludeLabelMap = new Dictionary<string, RecordType>();
        private static Dictionary<RecordType, string> s_excludeLabelReverseMap = new Dictionary<RecordType, string>();
        private static Dictionary<RecordType, string> s_labelNameMap = new Dictionary<RecordType, string>();
        private static Dictionary<string, RecordType> s_labelNameReverseMap = new Dictionary<string, RecordType>();
        private static Dictionary<RecordType, string> s_labelAdditionalMap = new Dictionary<RecordType, string>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so if two localized strings coincide the
        /// static constructor fails and every later use of this class throws
        /// TypeInitializationException.
        /// </summary>
        static AddressBookLabelUtil()
        {
            s_excludeLabelMap.Add(Lang.Get(7925), RecordType.Assistant);
            s_excludeLabelMap.Add(Lang.Get(7932), RecordType.Exchange);
            s_excludeLabelMap.Add(Lang.Get(2212), RecordType.MobileMe);
            s_excludeLabelMap.Add(Lang.Get(7939), RecordType.iPad);
            s_excludeLabelMap.Add(Lang.Get(7946), RecordType.Car);
            s_excludeLabelMap.Add(Lang.Get(2025), RecordType.Company);
            s_excludeLabelMap.Add(Lang.Get(7967), RecordType.Radio);
            s_excludeLabelMap.Add(Lang.Get(7978), RecordType.Callback);
            s_excludeLabelMap.Add(Lang.Get(7983), RecordType.Telex);
            s_excludeLabelMap.Add(Lang.Get(8000), RecordType.Fax);
            {
                // Builds the reverse of the excluded map. Each RecordType appears once above, so
                // this cannot collide.
                foreach (KeyValuePair<string, RecordType> kv in s_excludeLabelMap)
                {
                    s_excludeLabelReverseMap.Add(kv.Value, kv.Key);
                }
            }

            // Radio and Callback get the same strings as their own display names below. The other
            // eight use the string that is also Exchange's display name.
            s_labelAdditionalMap.Add(RecordType.Assistant, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Exchange, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.MobileMe, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.iPad, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Car, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Company, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Telex, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Fax, Lang.Get(1280));
            s_labelAdditionalMap.Add(RecordType.Radio, Lang.Get(1578));
            s_labelAdditionalMap.Add(RecordType.Callback, Lang.Get(1446));

            s_labelNameMap.Add(RecordType.Mobile, Lang.Get(8013));
            s_labelNameMap.Add(RecordType.iPhone, Lang.Get(8024));
            s_labelNameMap.Add(RecordType.Home, Lang.Get(8033));
            s_labelNameMap.Add(RecordType.Assistant, Lang.Get(1258));
            s_labelNameMap.Add(RecordType.Exchange, Lang.Get(1280));
            s_labelNameMap.Add(RecordType.MobileMe, Lang.Get(1329));
            s_labelNameMap.Add(RecordType.iPad, Lang.Get(1390));
            s_labelNameMap.Add(RecordType.Radio, Lang.Get(1578));
            s_labelNameMap.Add(RecordType.Fax, Lang.Get(1412));
            s_labelNameMap.Add(RecordType.Callback, Lang.Get(1446));
            s_labelNameMap.Add(RecordType.Car, Lang.Get(8042));
            s_labelNameMap.Add(RecordType.Company, Lang.Get(2042));
            s_labelNameMap.Add(RecordType.Telex, Lang.Get(8063));
            s_labelNameMap.Add(RecordType.Individual, Lang.Get(1240));
            // Reverse lookup by display name, which needs all fourteen display strings to be
            // distinct.
            foreach (KeyValuePair<RecordType, string> kv in s_labelNameMap)
            {
                s_labelNameReverseMap.Add(kv.Value, kv.Key);
            }
        }

        /// <summary>
        /// Only the ten excluded labels resolve; every other string gives Unknown. A null name
        /// throws, because Dictionary.TryGetValue rejects null keys.
        /// </summary>
        public static RecordType FromSyncLabelString(string name)
        {
            RecordType label;
            if (s_excludeLabelMap.TryGetValue(name, out label))
            {
                return label;
            }
            return RecordType.Unknown;
        }

        /// <summary>
        /// Returns null for any type outside the ten excluded ones, so callers must check before
        /// using the string.
        /// </summary>
        public static string ToSyncLabelString(RecordType label)
        {
            string name;
            if (s_excludeLabelReverseMap.TryGetValue(label, out name))
            {
                return name;
            }
            return null;
        }

        /// <summary>
        /// Null means the type has no additional label, which is the case for every type outside
        /// the ten in s_labelAdditionalMap.
        /// </summary>
        public static string ToSyncLabelAdditionalLabel(RecordType label)
        {
            string value;
            if (s_labelAdditionalMap.TryGetValue(label, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Unknown signals that no display name matched, unlike ToString, which never signals a
        /// miss.
        /// </summary>
        public static RecordType FromString(string name)
        {
            RecordType label;
            if (s_labelNameReverseMap.TryGetValue(name, out label))
            {
                return label;
            }
            return RecordType.Unknown;
        }

        /// <summary>
        /// Unmapped types, including Unknown and Work, fall back to Mobile's display name. So
        /// FromString(ToString(Work)) yields Mobile.
        /// </summary>
        public static string ToString(RecordType label)
        {
            string name;
            if (s_labelNameMap.TryGetValue(label, out name))
            {
                return name;
            }
            return s_labelNameMap[RecordType.Mobile];
        }
    }

    /// <summary>
    /// Maps RecordType to localized type names and to separate value strings. Ten phone-style types
    /// and four descriptive types share one reverse lookup by name.
    /// </summary>
    static class AddressBookRecordHelper
    {
        private static Dictionary<RecordType, string> s_recordTypeMap = new Dictionary<RecordType, string>();
        private static Dictionary<RecordType, string> s_recordDescrptionMap = new Dictionary<RecordType, string>();
        private static Dictionary<string, RecordType> s_recordTypeRMap = new Dictionary<string, RecordType>();
        private static Dictionary<RecordType, string> s_recordValueMap = new Dictionary<RecordType, string>();
        private static Dictionary<string, RecordType> s_recordValueRMap = new Dictionary<string, RecordType>();
        static AddressBookRecordHelper()
        {
            s_recordTypeMap.Add(RecordType.Mobile, Lang.Get(8013));
            s_recordTypeMap.Add(RecordType.iPhone, Lang.Get(8024));
            s_recordTypeMap.Add(RecordType.Home, Lang.Get(8033));
            s_recordTypeMap.Add(RecordType.Work, Lang.Get(8080));
            s_recordTypeMap.Add(RecordType.Main, Lang.Get(8093));
            s_recordTypeMap.Add(RecordType.HomeFax, Lang.Get(8102));
            s_recordTypeMap.Add(RecordType.WorkFax, Lang.Get(8119));
            s_recordTypeMap.Add(RecordType.Pager, Lang.Get(8136));
            s_recordTypeMap.Add(RecordType.OtherFax, Lang.Get(8147));
            s_recordTypeMap.Add(RecordType.Other, Lang.Get(8166));
            s_recordDescrptionMap.Add(RecordType.ICloud, Lang.Get(970));
            s_recordDescrptionMap.Add(RecordType.School, Lang.Get(8189));
            s_recordDescrptionMap.Add(RecordType.HomePage, Lang.Get(8222));
            s_recordDescrptionMap.Add(RecordType.Custom, Lang.Get(1004));
            {
                foreach (KeyValuePair<RecordType, string> kv in s_recordTypeMap)
                {
                    s_recordTypeRMap.Add(kv.Value, kv.Key);
                }
            }
            {
                foreach (KeyValuePair<RecordType, string> kv in s_recordDescrptionMap)
                {
                    // Descriptive names go into the same reverse map as the type names so that
                    // FromName resolves both sets. A string present in both sets would make Add
                    // throw here.
                    s_recordTypeRMap.Add(kv.Value, kv.Key);
                }

                // Value strings form a separate table: ICloud has no value, and School, HomePage
                // and Custom do.
                s_recordValueMap.Add(RecordType.Mobile, Lang.Get(914));
                s_recordValueMap.Add(RecordType.iPhone, Lang.Get(674));
                s_recordValueMap.Add(RecordType.Home, Lang.Get(734));
                s_recordValueMap.Add(RecordType.Work, Lang.Get(700));
                s_recordValueMap.Add(RecordType.Main, Lang.Get(944));
                s_recordValueMap.Add(RecordType.HomeFax, Lang.Get(8267));
                s_recordValueMap.Add(RecordType.WorkFax, Lang.Get(8282));
                s_recordValueMap.Add(RecordType.School, Lang.Get(8297));
                s_recordValueMap.Add(RecordType.Pager, Lang.Get(884));
                s_recordValueMap.Add(RecordType.OtherFax, Lang.Get(8314));
                s_recordValueMap.Add(RecordType.Other, Lang.Get(1144));
                s_recordValueMap.Add(RecordType.HomePage, Lang.Get(1034));
                s_recordValueMap.Add(RecordType.Custom, Lang.Get(1004));
                {
                    foreach (KeyValuePair<RecordType, string> kv in s_recordValueMap)
                    {
                        s_recordValueRMap.Add(kv.Value, kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Unknown is returned for names found in neither the type set nor the descriptive set.
        /// </summary>
        public static RecordType FromName(string name)
        {
            RecordType type;
            if (s_recordTypeRMap.TryGetValue(name, out type))
                return type;
            return RecordType.Unknown;
        }
        /// <summary>
        /// Unmatched values default to Mobile rather than Unknown, unlike FromName.
        /// </summary>
        public static RecordType FromValue(string value)
        {
            RecordType type;
            if (s_recordValueRMap.TryGetValue(value, out type))
                return type;
            return RecordType.Mobile;
        }
        /// <summary>
        /// Checks the type names first, then the descriptive names, and otherwise falls back to
        /// Mobile's name. For example, School returns its descriptive string, and Unknown returns
        /// the Mobile string.
        /// </summary>
        public static string GetVCFValue(RecordType type)
        {
            string value;
            if (s_recordTypeMap.TryGetValue(type, out value))
                return value;
            if (s_recordDescrptionMap.TryGetValue(type, out value))
                return value;
            return s_recordTypeMap[RecordType.Mobile];
        }
        /// <summary>
        /// True only for the ten types in s_recordTypeMap; School, HomePage, Custom, ICloud and
        /// Unknown give false.
        /// </summary>
        public static bool IsAddress(RecordType type)
        {
            return s_recordTypeMap.ContainsKey(type);
        }

    }

    class SyncSession
    {
        public SyncSession() { }
    }

    partial class iCloudDevice : DeviceInfoField, IDevice, IDeviceInfo
    {
        DeviceInfo deviceInfo;
        private MDeviceBatteryStatus m_BatteryStatus;
        private string twoLetterRegionName;
        private DeviceSyncState _SyncState;
        private int syncVersion;
        private SyncCompletedHandler syncCompletedHandler;
        private EventHandler displayNameChangedHandler;
        protected HardwareInfoCollection HardwareInfo = new HardwareInfoCollection();
        /// <summary>
        /// Manufacturer is set here and set again during the first sync; Model stays empty.
        /// </summary>
        public iCloudDevice(DeviceInfo device, string osversion)
        {
            this.deviceInfo = device;
            Model = string.Empty;
            Manufacturer = Lang.Get(8331);
            OSVersion = osversion;
        }
        public void Close(ObjectStatus status) { }
        public MDeviceBatteryStatus BatteryStatus { get { return m_BatteryStatus; } private set { m_BatteryStatus = value; } }
        public bool EnableWifiSync { get { return true; } }
        public string TwoLetterRegionName { get { return twoLetterRegionName; } set { twoLetterRegionName = value; } }
        public IHardwareInfo HWInfo { get { return HardwareInfo; } }
        /// <summary>
        /// Returns the current time on every read, not a stored connection time.
        /// </summary>
        public DateTime ConnectedTime { get { return DateTime.Now; } }
        /// <summary>
        /// CreateSync builds the result without starting it, so a caller can prepare before
        /// starting. This method does both in one call.
        /// </summary>
        public SyncAsyncResult BeginSync(SyncCompletedHandler callback, object asyncState)
        {
            SyncCompletedAsyncResult asyncResult = CreateSync(callback, asyncState);
            asyncResult.Start();
            return asyncResult;
        }
        public SyncCompletedAsyncResult CreateSync(SyncCompletedHandler callback, object asyncState)
        {
            // RunSync is the work delegate; the work state passed is null.
            return new SyncCompletedAsyncResult(RunSync, null, callback, asyncState);
        }
        /// <summary>
        /// Runs the whole sync inline inside the async result's work, raises SyncCompleted with a
        /// success flag, and always reports true.
        /// </summary>
        private bool RunSync(SyncCompletedAsyncResult result, object workState)
        {
            SyncInternal();
            OnSyncCompleted(result.CreateEventArgs(true));
            return true;
        }
        private void SyncInternal()
        {
            // Hardware info is filled only while the device is not yet synced, so repeated syncs
            // do not add the same entries again.
            bool notSync = SyncState != DeviceSyncState.Synced;
            if (notSync)
            {
                // DisplayName is assigned before the hardware entries so the added value is the
                // new name.
                DisplayName = Lang.Get(970);
                OsType = DeviceOSType.IOS;
                Manufacturer = Lang.Get(8331);

                HardwareInfo.Add(Lang.Get(8342), Id);
                HardwareInfo.Add(Lang.Get(8347), DisplayName);
                HardwareInfo.Add(Lang.Get(8370), CustomName);
                HardwareInfo.Add(Lang.Get(8391), Alias);
                HardwareInfo.Add(Lang.Get(8402), Manufacturer);
                HardwareInfo.Add(Lang.Get(8427), SerialNumber);
                HardwareInfo.Add(Lang.Get(8452), OSVersion);
                HardwareInfo.Add(Lang.Get(8471), IMEI);
            }
            // Set after the block, so the first call fills hardware info and every later call
            // skips it.
            SyncState = DeviceSyncState.Synced;
        }
        private void OnSyncCompleted(SyncCompletedEventArgs e)
        {
            // Copying to a local keeps a concurrent unsubscribe from clearing the field between
            // the null check and the call.
            SyncCompletedHandler h = syncCompletedHandler;
            if (h != null)
                h(this, e);
        }
        private void OnDisplayNameChanged(EventArgs e)
        {
            EventHandler h = displayNameChangedHandler;
            if (h != null)
                h(this, e);
        }
        public DeviceSyncState SyncState { get { return _SyncState; } private set { _SyncState = value; } }
        public int SyncVersion { get { return syncVersion; } private set { syncVersion = value; } }
        public DeviceOSType OsType { get { return DeviceOSType.ICloud; } set { } }
        public VersionType VersionType { get { return VersionType.Win32; } }
        /// <summary>
        /// Lock-free subscription: the combined delegate is stored only if no other thread replaced
        /// the field in between; otherwise the loop rebuilds and retries.
        /// </summary>
        public event SyncCompletedHandler SyncCompleted
        {
            add
            {
                SyncCompletedHandler oldHandler, newHandler;
                do
                {
                    oldHandler = syncCompletedHandler;
                    newHandler = (SyncCompletedHandler)Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref syncCompletedHandler, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                SyncCompletedHandler oldHandler, newHandler;
                do
                {
                    oldHandler = syncCompletedHandler;
                    newHandler = (SyncCompletedHandler)Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref syncCompletedHandler, newHandler, oldHandler) != oldHandler);
            }
        }
        /// <summary>
        /// Same compare-and-swap retry pattern as SyncCompleted.
        /// </summary>
        public event EventHandler DisplayNameChanged
        {
            add
            {
                EventHandler oldHandler, newHandler;
                do
                {
                    oldHandler = displayNameChangedHandler;
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref displayNameChangedHandler, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler oldHandler, newHandler;
                do
                {
                    oldHandler = displayNameChangedHandler;
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref displayNameChangedHandler, newHandler, oldHandler) != oldHandler);
            }
        }
        /// <summary>
        /// Subscriptions are discarded, so handlers attached here are never called.
        /// </summary>
        public event DeviceStatusChangedHandler StatusChanged { add { } remove { } }
        /// <summary>
        /// The getter parses OSVersionCode's string form. The setter keeps only major.minor, so
        /// 15.4.1 is stored as 15.4.
        /// </summary>
        public Version OSVersionNumber { get { return new Version(OSVersionCode.ToString()); } set { OSVersionCode = new Version(value.ToString(2)); } }
    }

    /// <summary>
    /// Base for serializable sync documents. T must be a class that is cloneable and has a
    /// parameterless constructor.
    /// </summary>
    internal abstract class SyncDoc<T> : SerializingBase<T> where T : class, ICloneable, new()
    {
        public SyncDoc() { }
        /// <summary>
        /// Returns a new SyncItemCompletedAsyncResult built from false, the callback and the state;
        /// this method starts no work itself.
        /// </summary>
        public SyncAsyncResult BeginSync(SyncItemCompletedHandler callback, object asyncState)
        {
            return new SyncItemCompletedAsyncResult(false, callback, asyncState);
        }
    }
}
