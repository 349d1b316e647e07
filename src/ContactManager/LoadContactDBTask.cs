/*
 * Reads the address-book SQLite databases of a device backup and fills a ContactManager's account,
 * group and contact lists. The task's OnWork opens one ContactOperation, which holds the address,
 * image and account database connections for the whole load and closes them when disposed.
 * Accounts are read first, then groups, then contacts. Groups and contacts look up their owning
 * account by store id in a second, lazily loaded list of all accounts. Every query goes through
 * the SqliteMethods helpers, and the SQL text is built from the ContactSql strings. Most read
 * failures are logged and skipped rather than thrown, so a load can finish with partial data.
 */
namespace ZALRELIN.Device.iCloudBackup.Contacts
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using ZALRELIN.Common;
    using ZALRELIN.Common.Data;
    using ZALRELIN.Device.iTunesBackup.Common;
    using WUL.Localization;
    using ZALRELIN.Device.Base;

    /// <summary>
    /// Background task that loads the owner's contact data. OnWork does the whole load in one pass
    /// and reports completion through FireCompleted.
    /// </summary>
    internal class LoadContactDBTask : AsyncTask
    {
        /// <summary>
        /// Manager whose Accounts, Groups and Contacts lists are filled. Its Device also supplies
        /// the database paths and the OS version used to parse account identifiers.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// Selects which stores are read. Its default value is SelectDataKind.All, the first enum
        /// member, which also makes OnWork clear the owner's lists before loading.
        /// </summary>
        private SelectDataKind dataKind;

        public LoadContactDBTask(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Loads in a fixed order: accounts, then groups, then contacts, and marks each list
        /// ReadComplete. It calls IncStep five times for progress. If either required database file
        /// is missing, the ContactOperation constructor throws before any list is cleared.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            using (ContactOperation op = new ContactOperation(this, owner))
            {
                // Lists are cleared only for a full reload. ExcludeLocal and OnlyLocal loads
                // append to whatever the lists already hold.
                if (dataKind == SelectDataKind.All)
                {
                    owner.Contacts.ListClear();
                    owner.Groups.ListClear();
                    owner.Accounts.Clear();
                }
                // This account list only feeds owner.Accounts. ContactOperation keeps its own
                // separate all-accounts list for id lookups.
                List<ContactAccount> accounts = op.SelectAccounts(dataKind);
                this.IncStep();
                foreach (ContactAccount acc in accounts)
                {
                    owner.Accounts.Add(acc);
                }
                owner.Accounts.SetSyncState(SyncState.ReadComplete);
                this.IncStep();
                List<ContactGroup> groups = op.SelectGroups(dataKind);
                this.IncStep();
                foreach (ContactGroup group in groups)
                {
                    owner.Groups.ListAdd(group);
                    // ConvertToGroup has already called AcceptChanges on the group. It is called
                    // again after ListAdd puts the group into the owner's list.
                    group.AcceptChanges();
                }
                this.IncStep();
                List<Contact> contacts = op.GetContacts(dataKind);
                this.IncStep();
                foreach (Contact contact in contacts)
                {
                    owner.Contacts.ListAdd(contact);
                    contact.AcceptChanges();
                }
            }
            // These calls run after the using block has disposed the operation and closed all
            // three database connections.
            owner.Groups.SetSyncState(SyncState.ReadComplete);
            owner.Contacts.SetSyncState(SyncState.ReadComplete);
            FireCompleted(true);
            return true;
        }

        /// <summary>
        /// Each database path is read from the device's backup directory info every time the
        /// property is accessed. No value is cached here.
        /// </summary>
        internal string AddressDBPath
        {
            get
            {
                return owner.Device.BackupDirectoryInfo.ContactDBFullPath;
            }
        }
        private string AddressImageDBPath
        {
            get
            {
                return owner.Device.BackupDirectoryInfo.ContactImageDBFullPath;
            }
        }
        private string AccountDBPath
        {
            get
            {
                return owner.Device.BackupDirectoryInfo.ContactAccountDBFullPath;
            }
        }

        /// <summary>
        /// SQL text for the address, image and account databases. The {0} placeholders are filled
        /// with integer ids by string.Format. The multi-value query uses named parameters instead.
        /// A store Type of 0 marks the local store throughout.
        /// </summary>
        private static class ContactSql
        {
            /// <summary>
            /// Base person query with column aliases that ConvertToContact reads by name. The LEFT
            /// JOIN to ABStore lets the filtered variants test b.Type; renaming an alias breaks the
            /// matching lookup.
            /// </summary>
            public static string GetBaseInfo_ABPerson = "SELECT a.ROWID as id, First, Last, Middle, FirstPhonetic as FirstPro, MiddlePhonetic as MiddlePro, LastPhonetic as LastPro, Organization as org, Department as depart, Note as note, Kind, Birthday, JobTitle, Nickname, Prefix, Suffix, FirstSort, LastSort, CreationDate as createTime, ModificationDate as modifyTime, a.ExternalIdentifier as exIdentify, StoreID as accountId, DisplayName as displayName, a.ExternalModificationTag as exModifyTag, a.ExternalUUID as uuid, FirstSortSection as firstSec, LastSortSection as lastSec, FirstSortLanguageIndex as firstIndex, LastSortLanguageIndex as lastIndex, PersonLink, ImageURI as uri, IsPreferredName, b.Name as storeName, b.Type as storeType FROM ABPerson a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
            public static string GetInfoExpLocal_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type != 0";
            public static string GetLocalInfo_ABPerson = GetBaseInfo_ABPerson + " WHERE b.Type = 0";

            /// <summary>
            /// Lists only stores that own at least one person or group. The Local, Other and All
            /// variants append their conditions after the parenthesised test.
            /// </summary>
            private static string GetAccounts = "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag FROM ABStore WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR ABStore.ROWID in (SELECT StoreID FROM ABGroup))";
            public static string SelectLocalAccount = GetAccounts + " AND Type = 0";
            public static string SelectOtherAccount = GetAccounts + " AND Type != 0";
            /// <summary>
            /// Because of SQL operator precedence, the appended OR Type = 0 also brings in the
            /// local store even when it has no people or groups. Results are ordered by Type, so
            /// the local store comes first.
            /// </summary>
            public static string SelectAllAccount = GetAccounts + " OR Type = 0 ORDER BY Type";

            /// <summary>
            /// Same as GetAccounts, but also joins ABAccount to add AccountIdentifier.
            /// ConvertToAccount uses that value to look up a description in the account database.
            /// </summary>
            private static string GetAccountsEx = "SELECT ABStore.ROWID as id, Name, ExternalIdentifier as exIdentify, Type, ConstraintsPath as path, ExternalModificationTag as tag, ExternalSyncTag as syncTag, ABAccount.AccountIdentifier as AccountIdentifier FROM ABStore left join ABAccount on ABStore.AccountID=ABAccount.ROWID WHERE (ABStore.ROWID in (SELECT StoreID FROM ABPerson) OR ABStore.ROWID in (SELECT StoreID FROM ABGroup))";
            public static string SelectLocalAccountEx = GetAccountsEx + " AND Type = 0";
            public static string SelectOtherAccountEx = GetAccountsEx + " AND Type != 0";
            public static string SelectAllAccountEx = GetAccountsEx + " OR Type = 0 ORDER BY Type";

            /// <summary>
            /// Group query with the owning store's name and type. SelectLocalGroups and
            /// SelectExpLocGroups filter on b.Type in the same way as the person queries.
            /// </summary>
            public static string GetGroups_ABGroup = "SELECT a.ROWID as id, a.Name, a.ExternalIdentifier as exIdentify, StoreID, ExternalUUID as uuid, a.ExternalModificationTag as tag, b.Name as storeName, b.Type as storeType FROM ABGroup a LEFT JOIN ABStore b ON a.StoreID = b.ROWID ";
            public static string SelectLocalGroups = GetGroups_ABGroup + " WHERE b.Type = 0";
            public static string SelectExpLocGroups = GetGroups_ABGroup + "WHERE b.Type != 0";

            /// <summary>
            /// Membership lookups in both directions. The first returns member ids for a group id;
            /// the second returns group ids for a member id.
            /// </summary>
            public static string GetMembersByGroupId_ABGroupMembers = "SELECT member_id as id FROM ABGroupMembers WHERE group_id = {0}";
            public static string GetGroupsByMemberId_ABGroupMembers = "SELECT UID, group_id as id FROM ABGroupMembers WHERE member_id = {0}";

            /// <summary>
            /// Multi-valued properties of one person: record_id is the person id and property is a
            /// PropertyKind code. The label text comes from ABMultiValueLabel.
            /// </summary>
            public static string GetMultiValues_ABMultiValue = "SELECT UID, a.value as value, a.identifier as identifier, b.value as label FROM ABMultiValue a LEFT JOIN ABMultiValueLabel b ON a.label = b.rowid WHERE a.record_id = @recordId AND a.property = @property ";
            public static string GetALLSubProperties_ABMultiValueEntry = "SELECT b.value as label, a.value as value FROM ABMultiValueEntry a LEFT JOIN ABMultiValueEntryKey b ON a.key = b.rowid ";
            /// <summary>
            /// Key and value pairs that belong to one multi-value row, matched by parent_id = the
            /// row's UID. Used for address, IM and social sub-fields.
            /// </summary>
            public static string GetSubPropertiesByUID_ABMultiValueEntry = GetALLSubProperties_ABMultiValueEntry + " WHERE a.parent_id = {0}";
            /// <summary>
            /// Both image queries run against the image database, not the address database.
            /// </summary>
            public static string GetThumbImg = "SELECT data FROM ABThumbnailImage WHERE record_id = {0}";
            public static string GetSrcImg = "SELECT data FROM ABFullSizeImage WHERE record_id = {0}";
        }

        /// <summary>
        /// Account categories. GetAccountType turns them into localized display strings, and those
        /// strings are what ContactAccount.Type holds.
        /// </summary>
        private enum AccountType
        {
            Phone,
            iCloud,
            Facebook,
            Exchange,
            Google,
            Yahoo,
            Aol,
            Other
        }

        /// <summary>
        /// Member names must match the key text stored in ABMultiValueEntryKey exactly, including
        /// case. SetAddresses compares labels against ToString() of these members.
        /// </summary>
        public enum SubPropertyKind
        {
            username,
            service,
            url,
            Country,
            Street,
            ZIP,
            State,
            City,
            CountryCode
        }

        /// <summary>
        /// Values are the property codes stored in ABMultiValue.property. They are also used as the
        /// first part of each item's Record.Key, so changing a value changes both the query and the
        /// keys.
        /// </summary>
        private enum PropertyKind
        {
            PhoneNumber = 3,
            EmailAddress = 4,
            StreetAddress = 5,
            Date = 12,
            IM = 13,

            RingTone = 16,
            Url = 22,
            RelatedName = 23,
            Social = 46,

            Unknown = -1
        }

        /// <summary>
        /// All reads every store; ExcludeLocal reads stores whose Type is not 0; OnlyLocal reads
        /// only Type 0.
        /// </summary>
        public enum SelectDataKind
        {
            All,
            ExcludeLocal,
            OnlyLocal
        }

        /// <summary>
        /// Owns the three database connections for one load and turns rows into Contact,
        /// ContactGroup and ContactAccount objects. It keeps per-load state for account naming and
        /// for account lookup by id.
        /// </summary>
        private class ContactOperation : IDisposable
        {
            private SqliteHelper addressHelper;
            private SqliteHelper imageHelper;
            private SqliteHelper accountHelper;
            private ContactManager manager;
            /// <summary>
            /// Every account, loaded once on the first group or contact conversion. ConvertToGroup
            /// and ConvertToContact search it by store id to copy the account name and type.
            /// </summary>
            private List<ContactAccount> allAccounts;
            private LoadContactDBTask task;
            /// <summary>
            /// Names already handed out during the current SelectAccounts call. GetAccountName uses
            /// it to keep names unique, and it is cleared at the start of each SelectAccounts call.
            /// </summary>
            private List<string> accountNameList;
            /// <summary>
            /// The device OS version. Its Major number chooses the identifier parser in
            /// CutIdentifierStr.
            /// </summary>
            private Version version;
            /// <summary>
            /// How many accounts of type Other Account sit at the end of the list being built.
            /// SelectAccounts inserts every other account in front of that block.
            /// </summary>
            private int otherAccountCount;

            /// <summary>
            /// Only the address and image databases must exist. The account database is opened
            /// without a check, and SelectAccounts later tests it through DataBaseExists.
            /// </summary>
            public ContactOperation(LoadContactDBTask task, ContactManager manager)
            {
                if (!File.Exists(task.AddressDBPath) || !File.Exists(task.AddressImageDBPath))
                {
                    throw new ArgumentException("The path of ContactDB does't exit!");
                }
                addressHelper = new SqliteHelper(task.AddressDBPath);
                accountHelper = new SqliteHelper(task.AccountDBPath);

                imageHelper = new SqliteHelper(task.AddressImageDBPath);
                this.manager = manager;
                this.task = task;
                accountNameList = new List<string>();
                version = manager.Device.Version;
            }

            /// <summary>
            /// The finalizer closes any connections still open if Dispose was never called.
            /// </summary>
            ~ContactOperation()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Closes each helper that is still set and then nulls it, so repeated calls do
            /// nothing. The disposing flag does not change what is closed.
            /// </summary>
            public void Dispose(bool disposing)
            {
                if (addressHelper != null)
                {
                    addressHelper.Close();
                    addressHelper = null;
                }
                if (imageHelper != null)
                {
                    imageHelper.Close();
                    imageHelper = null;
                }
                if (accountHelper != null)
                {
                    accountHelper.Close();
                    accountHelper = null;
                }
            }

            /// <summary>
            /// Builds one Contact per person row, and each contact runs several further queries. An
            /// exception anywhere ends the loop: it is logged, and the contacts already read are
            /// returned.
            /// </summary>
            public List<Contact> GetContacts(SelectDataKind kind)
            {
                string sql = ContactSql.GetBaseInfo_ABPerson;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sql = ContactSql.GetBaseInfo_ABPerson;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sql = ContactSql.GetInfoExpLocal_ABPerson;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sql = ContactSql.GetLocalInfo_ABPerson;
                        break;
                }

                List<Contact> contacts = new List<Contact>();
                try
                {
                    // The account lookup list has to exist before ConvertToContact searches it.
                    // Loading it here through SelectAccounts also resets accountNameList and
                    // otherAccountCount.
                    if (this.allAccounts == null)
                        allAccounts = SelectAccounts(SelectDataKind.All, false);
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sql);
                    int count = 0;
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            ++count;
                            Contact contact = ConvertToContact(row);
                            contacts.Add(contact);
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("GetContacts:" + ex.Message, LogLevel.Error);
                }
                return contacts;
            }

            public List<ContactAccount> SelectAccounts(SelectDataKind kind)
            {
                return SelectAccounts(kind, true);
            }

            /// <summary>
            /// Chooses the query by schema and kind, converts the rows, and orders them. Non-Other
            /// accounts come first in row order, with Other Account entries after them. The
            /// showProgress argument is not read.
            /// </summary>
            private List<ContactAccount> SelectAccounts(SelectDataKind kind, bool showProgress)
            {
                // Resetting here means a repeated call names accounts the same way from scratch,
                // so for the same rows the names match the earlier call.
                accountNameList.Clear();
                otherAccountCount = 0;
                string sql = string.Empty;
                // The extended queries are used only when the account database exists and the
                // address database has an ABAccount table. Otherwise the plain queries run, with
                // no AccountIdentifier column.
                bool usedNewDataStructure = accountHelper.DataBaseExists && addressHelper.TableExists("ABAccount") ? true : false;
                if (usedNewDataStructure)
                {
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sql = ContactSql.SelectAllAccountEx;
                            break;
                        case SelectDataKind.ExcludeLocal:
                            sql = ContactSql.SelectOtherAccountEx;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.SelectLocalAccountEx;
                            break;
                    }
                }
                else
                {
                    switch (kind)
                    {
                        case SelectDataKind.All:
                            sql = ContactSql.SelectAllAccount;
                            break;
                        case SelectDataKind.ExcludeLocal:
                            sql = ContactSql.SelectOtherAccount;
                            break;
                        case SelectDataKind.OnlyLocal:
                            sql = ContactSql.SelectLocalAccount;
                            break;
                    }
                }

                List<ContactAccount> accounts = new List<ContactAccount>();
                try
                {
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sql);
                    int count = 0;
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            ++count;
                            ContactAccount account = ConvertToAccount(row, usedNewDataStructure);
                            // Example with rows Local, Other, Exchange. Local is inserted at 0
                            // giving [Local]. Other is appended and the count becomes 1, giving
                            // [Local, Other]. Exchange is inserted at 2 - 1 = 1, giving [Local,
                            // Exchange, Other].
                            if (account.Type == ML.GetText("INF_OtherAccount", "Other Account"))
                            {
                                accounts.Add(account);
                                ++otherAccountCount;
                            }
                            else
                                accounts.Insert(accounts.Count - otherAccountCount, account);
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogLevel.Error);
                }
                return accounts;
            }

            /// <summary>
            /// Chooses the group query by kind and converts each row. Each conversion also runs a
            /// membership query. On failure it logs and returns the groups read so far.
            /// </summary>
            public List<ContactGroup> SelectGroups(SelectDataKind kind)
            {
                string sql = string.Empty;
                switch (kind)
                {
                    case SelectDataKind.All:
                        sql = ContactSql.GetGroups_ABGroup;
                        break;
                    case SelectDataKind.ExcludeLocal:
                        sql = ContactSql.SelectExpLocGroups;
                        break;
                    case SelectDataKind.OnlyLocal:
                        sql = ContactSql.SelectLocalGroups;
                        break;
                }
                List<ContactGroup> groups = new List<ContactGroup>();
                try
                {
                    // ConvertToGroup searches allAccounts, so it is loaded first if this is the
                    // first call.
                    if (allAccounts == null)
                        allAccounts = SelectAccounts(SelectDataKind.All, false);
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sql);
                    int count = 0;
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            ++count;
                            ContactGroup group = ConvertToGroup(row);
                            groups.Add(group);
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message, LogLevel.Error);
                }

                return groups;
            }

            /// <summary>
            /// Fills the group's id, key, account and member list. Example: group 7 with members 4
            /// and 9 gets key "Group/7", members ["4", "9"] and MemberCount 2.
            /// </summary>
            private ContactGroup ConvertToGroup(DataRow row)
            {
                string name = DataRowHelper.SafeGetStr(row, "Name");
                ContactGroup group = new ContactGroup(manager, name);
                group.Id = DataRowHelper.SafeGetInt(row, "id");
                group.Record.Key = "Group/" + group.Id;
                group.AccountId = DataRowHelper.SafeGetInt(row, "StoreID");
                // If no account matches the StoreID, AccountName and AccountType keep whatever
                // defaults ContactGroup gives them.
                ContactAccount account = allAccounts.Find(a => a.ID == group.AccountId);
                if (account != null)
                {
                    group.AccountName = account.Name;
                    group.AccountType = account.Type;
                }
                string sql = string.Format(ContactSql.GetMembersByGroupId_ABGroupMembers, group.Id);

                List<object> list = SqliteMethods.GetObjList(addressHelper, sql, "id");
                // Member ids are read as objects, converted to Int32, and then stored as strings.
                group.Record.members = list.ConvertAll<string>(delegate(object obj) { return Convert.ToInt32(obj).ToString(); });
                group.MemberCount = list.Count;
                group.AcceptChanges();
                return group;
            }

            /// <summary>
            /// accountExists tells whether the row has the AccountIdentifier column. Naming
            /// priority is: a Facebook sync tag first, then the store type, then a description from
            /// the account database, then a fallback name made unique.
            /// </summary>
            private ContactAccount ConvertToAccount(DataRow row, bool accountExists)
            {
                ContactAccount account = new ContactAccount();
                account.Kind = AccountKind.Account;
                account.ID = DataRowHelper.SafeGetInt(row, "id");
                string name = DataRowHelper.SafeGetStr(row, "Name");
                string identifier = DataRowHelper.SafeGetStr(row, "exIdentify");
                string accountIdentifier = string.Empty;
                string accountDescription = string.Empty;
                if (accountExists)
                {
                    accountIdentifier = DataRowHelper.SafeGetStr(row, "AccountIdentifier");
                    if (!string.IsNullOrEmpty(accountIdentifier))
                    {
                        try
                        {
                            // Description lookup in the account database by identifier. Any error
                            // here is ignored, and the account falls back to a generated name.
                            accountDescription = Convert.ToString(accountHelper.ExecuteScalar("select ZACCOUNTDESCRIPTION as accountdesc from ZACCOUNT WHERE ZIDENTIFIER=@UUID", new SQLiteParameter("@UUID", accountIdentifier)));
                        }
                        catch (Exception)
                        { }
                    }
                }
                int type = DataRowHelper.SafeGetInt(row, "Type");
                // A sync tag containing both "http" and "facebook" (case-sensitive) returns early.
                // The account then keeps CanAdd false and gets no UUID.
                if (!(row["syncTag"] is DBNull))
                {
                    string syncTag = row["syncTag"].ToString();
                    if (syncTag.Contains("http") && syncTag.Contains("facebook"))
                    {
                        account.Type = GetAccountType(AccountType.Facebook);
                        account.Name = GetAccountName("Facebook");
                        account.CanAdd = false;
                        return account;
                    }
                }
                switch (type)
                {
                    // Type 0 is the local store. Its name "Local" is added to accountNameList
                    // directly rather than through GetAccountName.
                    case 0:
                        account.Type = GetAccountType(AccountType.Phone);
                        account.Kind = AccountKind.Local;
                        account.Name = "Local";
                        accountNameList.Add(account.Name);
                        break;
                    // Type 1 is named by its description if one was found. Otherwise it gets the
                    // store name plus "_Exchange", made unique.
                    case 1:
                        account.Type = GetAccountType(AccountType.Exchange);
                        if (!string.IsNullOrEmpty(accountDescription))
                            account.Name = accountDescription;
                        else
                            account.Name = GetAccountName(name + "_Exchange");
                        break;
                    default:
                        {
                            string email = string.Empty;
                            // Any other type is classified from the external identifier. The name
                            // then comes from the description, or the parsed email, or the
                            // localized type name made unique.
                            account.Type = GetAccountType(CutIdentifierStr(identifier, out email));
                            if (!string.IsNullOrEmpty(accountDescription))
                                account.Name = accountDescription;
                            else
                                account.Name = !string.IsNullOrEmpty(email) ? email : GetAccountName(account.Type);
                        }
                        break;
                }
                // Only accounts whose type string equals the localized phone account text accept
                // new contacts.
                account.CanAdd = account.Type == GetAccountType(AccountType.Phone) ? true : false;
                account.UUID = accountIdentifier;
                return account;
            }

            /// <summary>
            /// Major version 5 uses the 5x parser, and 6 or 7 use the 6x parser. Any other version
            /// gives Other with an empty email.
            /// </summary>
            private AccountType CutIdentifierStr(string identifier, out string email)
            {
                switch (version.Major)
                {
                    case 5:
                        return CutIdentifierStr5x(identifier, out email);
                    case 6:
                    case 7:
                        return CutIdentifierStr6x(identifier, out email);
                    default:
                        email = string.Empty;
                        return AccountType.Other;
                }
            }

            /// <summary>
            /// Identifiers containing "/carddavhome/" are iCloud with no email. Those containing
            /// "carddav/" are searched for an encoded email in their path segments. Only Gmail and
            /// AOL domains are recognised; everything else stays Other.
            /// </summary>
            private AccountType CutIdentifierStr6x(string identifier, out string email)
            {
                AccountType accountType = AccountType.Other;
                email = string.Empty;
                if (identifier.Contains("/carddavhome/"))
                {
                    accountType = AccountType.iCloud;
                }
                else
                {
                    string[] parts = identifier.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

                    // An identifier without "carddav/" is left as Other with an empty email.
                    if (identifier.Contains("carddav/"))
                    {
                        string emailType = string.Empty;
                        foreach (string str in parts)
                        {
                            if (str.Contains("%40"))
                            {
                                int start = str.IndexOf("%40");
                                int end = str.LastIndexOf(".");
                                // If there is no '.' after the marker, the segment is skipped and
                                // the loop goes on. The same segment is still tested for "%2540"
                                // just below.
                                if (start + 3 < end)
                                {
                                    emailType = str.Substring(start + 3, end - start - 3);
                                    email = str.Replace("%40", "@");
                                    break;
                                }
                            }
                            if (str.Contains("%2540"))
                            {
                                int start = str.IndexOf("%2540");
                                int end = str.LastIndexOf(".");
                                if (start + 5 < end)
                                {
                                    emailType = str.Substring(start + 5, end - start - 5);
                                    email = str.Replace("%2540", "@");
                                    break;
                                }
                            }
                        }

                        // Domain tests are case-insensitive. A found email with any other domain
                        // keeps the Other type but still returns the email.
                        if (!string.IsNullOrEmpty(emailType))
                        {
                            if (emailType.ToLower().Contains("gmail"))
                            {
                                accountType = AccountType.Google;
                            }
                            else if (emailType.ToLower().Contains("aol"))
                            {
                                accountType = AccountType.Aol;
                            }
                        }

                    }
                }
                return accountType;
            }

            /// <summary>
            /// Only http(s) identifiers that contain '@' are parsed; anything else gives Other with
            /// an empty email. The host after the first '@' can mark the account as iCloud, and the
            /// user part gives the email and the provider.
            /// </summary>
            private AccountType CutIdentifierStr5x(string identifier, out string email)
            {
                AccountType accountType = AccountType.Other;
                if ((identifier.StartsWith("http://") || identifier.StartsWith("https://")) && identifier.Contains("@"))
                {
                    // The split is at the first '@'. The host runs from there to the next '/', if
                    // there is one.
                    int index = identifier.IndexOf("@");
                    string userPart = identifier.Substring(0, index);
                    string host = identifier.Substring(index + 1);
                    int slash = host.IndexOf("/");
                    if (slash >= 0)
                        host = host.Substring(0, slash);
                    string[] parts = host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    // Any host label equal to "icloud", ignoring case, makes the account iCloud.
                    // That also skips the provider check below.
                    foreach (string str in parts)
                    {
                        if (str.ToLower() == "icloud")
                        {
                            accountType = AccountType.iCloud;
                            break;
                        }
                    }

                    userPart = userPart.Replace("http://", null);
                    userPart = userPart.Replace("https://", null);
                    string emailType = string.Empty;
                    // "%2540" is tested before "%40". emailType runs from the marker to the end of
                    // userPart and is lower-cased before the provider tests.
                    if (userPart.Contains("%2540"))
                    {
                        emailType = userPart.Substring(userPart.IndexOf("%2540")).ToLower();
                        email = userPart.Replace("%2540", "@");
                    }
                    else if (userPart.Contains("%40"))
                    {
                        emailType = userPart.Substring(userPart.IndexOf("%40")).ToLower();
                        email = userPart.Replace("%40", "@");
                    }
                    else
                    {
                        email = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(emailType) && accountType != AccountType.iCloud)
                    {
                        if (emailType.Contains("yahoo"))
                        {
                            accountType = AccountType.Yahoo;
                        }
                        else if (emailType.Contains("aol"))
                        {
                            accountType = AccountType.Aol;
                        }
                        else if (emailType.Contains("gmail"))
                        {
                            accountType = AccountType.Google;
                        }
                    }
                    return accountType;
                }
                email = string.Empty;
                return AccountType.Other;
            }

            /// <summary>
            /// Turns a stored label into the label string kept on an item, and registers custom
            /// labels with manager.Labels. Example: "_$!&lt;Home&gt;!$_" is unwrapped to "Home" and
            /// mapped through PropertyLabelMapping.DBGetLabelId.
            /// </summary>
            private string ResolveLabel(string label)
            {
                string sLabel = string.Empty;
                if (label.StartsWith("_$!<") && label.EndsWith(">!$_"))
                {
                    string temp = label.Replace("_$!<", null);
                    temp = temp.Replace(">!$_", null);
                    PropertyLabelId id = PropertyLabelMapping.DBGetLabelId(temp);
                    // A known label, or the literal "Other", is stored as the numeric id of its
                    // PropertyLabelId written as a string. For an unmapped "Other" that is the
                    // Unknown value's number.
                    if (id != PropertyLabelId.Unknown || temp == "Other")
                    {
                        sLabel = ((int)id).ToString();
                    }
                    else
                    {
                        sLabel = temp;
                        manager.Labels.CheckAdd(sLabel);
                    }
                }
                else
                {
                    // Plain labels are kept as they are, and an empty label becomes the localized
                    // "Other". Either way the result is registered through CheckAdd.
                    if (string.IsNullOrEmpty(label))
                    {
                        sLabel = ML.GetText("INF_Other", "Other");
                    }
                    else
                    {
                        sLabel = label;
                    }
                    manager.Labels.CheckAdd(sLabel);
                }
                return sLabel;
            }

            /// <summary>
            /// Loads one kind of simple multi-value property (phones, emails, URLs, ring tones or
            /// related names) into the matching contact collection. Any other kind throws inside
            /// the loop when a row exists, and the catch logs it.
            /// </summary>
            private void SetNormalProperties(Contact contact, PropertyKind kind)
            {
                try
                {
                    List<SQLiteParameter> paramsList = new List<SQLiteParameter>();
                    paramsList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paramsList.Add(new SQLiteParameter("@property", (int)kind));
                    // The parameters bind record_id to the contact id and property to the kind's
                    // code.
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetMultiValues_ABMultiValue, paramsList.ToArray());
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            Contact.NormalProperty item = ConvertToNormalItem(row);
                            int identifier = DataRowHelper.SafeGetInt(row, "identifier");
                            switch (kind)
                            {
                                case PropertyKind.Url:
                                    // Keys have the form kind/contactId/identifier. For example, a
                                    // URL with identifier 2 on contact 12 gets "22/12/2".
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.Url, contact.Id, identifier);
                                    contact.Websites.Add(item);
                                    break;
                                case PropertyKind.EmailAddress:
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.EmailAddress, contact.Id, identifier);
                                    contact.Emails.Add(item);
                                    break;
                                case PropertyKind.PhoneNumber:
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.PhoneNumber, contact.Id, identifier);
                                    contact.PhoneNumbers.Add(item);
                                    break;
                                case PropertyKind.RelatedName:
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.RelatedName, contact.Id, identifier);
                                    contact.RelatedNames.Add(item);
                                    break;
                                // Ring tones are not stored as items. Each non-empty value is
                                // appended to contact.RingTone followed by "/", so values "a" and
                                // "b" add "a/b/".
                                case PropertyKind.RingTone:
                                    if (!string.IsNullOrEmpty(item.Value))
                                        contact.RingTone += item.Value + "/";
                                    break;
                                default:
                                    throw new ArgumentException(kind.ToString() + ":SetNormalProperties");
                            }
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("SetNormalProperties:" + ex.Message + "--" + kind.ToString(), LogLevel.Error);
                }
            }

            /// <summary>
            /// Builds an item with the resolved label and value. The first constructor argument is
            /// the literal 0, and Id is then set from the row's UID.
            /// </summary>
            private Contact.NormalProperty ConvertToNormalItem(DataRow row)
            {
                string label = DataRowHelper.SafeGetStr(row, "label");
                string value = DataRowHelper.SafeGetStr(row, "value");
                string sLabel = ResolveLabel(label);
                Contact.NormalProperty item = new Contact.NormalProperty(0, sLabel, value);
                item.Id = DataRowHelper.SafeGetInt(row, "UID");
                return item;
            }

            /// <summary>
            /// Loads the contact's multi-value dates (property code 12). Each numeric value goes
            /// through DateTimeUtils.DateTimeFrom2001, and rows with a null value are skipped.
            /// </summary>
            private void SetContactDates(Contact contact)
            {
                try
                {
                    List<SQLiteParameter> paramsList = new List<SQLiteParameter>();
                    paramsList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paramsList.Add(new SQLiteParameter("@property", (int)PropertyKind.Date));
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetMultiValues_ABMultiValue, paramsList.ToArray());
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            if (!(row["value"] is DBNull))
                            {
                                double dbl = Convert.ToDouble(row["value"]);
                                DateTime dt = DateTimeUtils.DateTimeFrom2001(dbl);
                                string label = DataRowHelper.SafeGetStr(row, "label");
                                int identifier = DataRowHelper.SafeGetInt(row, "identifier");
                                string sLabel = ResolveLabel(label);
                                Contact.DateProperty item = new Contact.DateProperty(sLabel, dt);
                                item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.Date, contact.Id, identifier);
                                contact.Dates.Add(item);
                            }
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(ex.Message + "SetContactDates", LogLevel.Error);
                }
            }

            /// <summary>
            /// Adds one GroupProperty per membership row, holding the group id. This method has no
            /// try/catch, so a failed query propagates to GetContacts, which stops reading further
            /// contacts.
            /// </summary>
            private void GetGroupsBymemId(Contact contact)
            {
                string sql = string.Format(ContactSql.GetGroupsByMemberId_ABGroupMembers, contact.Id);
                DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, sql);
                if (rows != null)
                    foreach (DataRow row in rows)
                    {
                        int id = DataRowHelper.SafeGetInt(row, "id");
                        Contact.GroupProperty item = new Contact.GroupProperty(contact);
                        item.GroupId = id;
                        contact.Groups.Add(item);
                    }
                // AcceptChanges runs on the group collection here. ConvertToContact's final list
                // of AcceptChanges calls does not include Groups.
                contact.Groups.AcceptChanges();
            }

            /// <summary>
            /// Loads structured properties (street addresses, IM and social profiles). Each parent
            /// row has its fields spread over sub-entry rows fetched by UID. Any other kind throws
            /// inside the loop, and the throw is logged.
            /// </summary>
            private void SetAddresses(Contact contact, PropertyKind kind)
            {
                try
                {
                    List<SQLiteParameter> paramsList = new List<SQLiteParameter>();
                    paramsList.Add(new SQLiteParameter("@recordId", contact.Id));
                    paramsList.Add(new SQLiteParameter("@property", (int)kind));
                    DataRowCollection rows = SqliteMethods.GetDatarows(addressHelper, ContactSql.GetMultiValues_ABMultiValue, paramsList.ToArray());
                    if (rows != null)
                        foreach (DataRow row in rows)
                        {
                            string label = DataRowHelper.SafeGetStr(row, "label");
                            int uid = DataRowHelper.SafeGetInt(row, "UID");
                            int identifier = DataRowHelper.SafeGetInt(row, "identifier");
                            switch (kind)
                            {
                                case PropertyKind.StreetAddress:
                                    {
                                    string sLabel = ResolveLabel(label);
                                    Contact.AddressProperty item = new Contact.AddressProperty(sLabel);
                                    item.Id = uid;
                                    item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.StreetAddress, contact.Id, identifier);
                                    // Sub-entries are matched to fields by key name. A key that is
                                    // not listed leaves the matching field unset.
                                    string sql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                    DataRowCollection subRows = SqliteMethods.GetDatarows(addressHelper, sql);
                                    if (subRows != null)
                                        foreach (DataRow subRow in subRows)
                                        {
                                            string subLabel = DataRowHelper.SafeGetStr(subRow, "label");
                                            string subValue = DataRowHelper.SafeGetStr(subRow, "value");
                                            if (subLabel == SubPropertyKind.City.ToString())
                                                item.City = subValue;
                                            else if (subLabel == SubPropertyKind.Country.ToString())
                                                item.Country = subValue;
                                            else if (subLabel == SubPropertyKind.Street.ToString())
                                                item.Street = subValue;
                                            else if (subLabel == SubPropertyKind.ZIP.ToString())
                                                item.PostalCode = subValue;
                                            else if (subLabel == SubPropertyKind.State.ToString())
                                                item.Province = subValue;
                                            else if (subLabel == SubPropertyKind.CountryCode.ToString())
                                                item.CountryCode = subValue;
                                        }
                                    contact.Addresses.Add(item);
                                    break;
                                    }
                                case PropertyKind.IM:
                                    {
                                        // IM items start with the row's own value. A later
                                        // "username" sub-entry, if present, overwrites it.
                                        string slabel = ResolveLabel(label);
                                        string svalue = DataRowHelper.SafeGetStr(row, "value");
                                        Contact.IMAddressProperty item = new Contact.IMAddressProperty(slabel, svalue);
                                        item.Id = uid;
                                        item.Record.Key = string.Format("{0}/{1}/{2}", (int)PropertyKind.IM, contact.Id, identifier);
                                        string sql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                        DataRowCollection subRows = SqliteMethods.GetDatarows(addressHelper, sql);
                                        if (subRows != null)
                                            foreach (DataRow subRow in subRows)
                                            {
                                                string subLabel = DataRowHelper.SafeGetStr(subRow, "label");
                                                string subValue = DataRowHelper.SafeGetStr(subRow, "value");
                                                if (subLabel == SubPropertyKind.service.ToString())
                                                    item.ServiceProvider = subValue;
                                                else if (subLabel == SubPropertyKind.username.ToString())
                                                    item.Value = subValue;
                                            }
                                        contact.IMAddresses.Add(item);
                                        break;
                                    }
                                // Social profiles get no Record.Key. The "url" sub-entry always
                                // wins; "username" is used only while Value is still empty, so the
                                // row order decides only when no url is present.
                                case PropertyKind.Social:
                                    {
                                        string slabel = ResolveLabel(label);
                                        Contact.IMAddressProperty item = new Contact.IMAddressProperty(slabel, string.Empty);
                                        item.Id = uid;
                                        string sql = string.Format(ContactSql.GetSubPropertiesByUID_ABMultiValueEntry, uid);
                                        DataRowCollection subRows = SqliteMethods.GetDatarows(addressHelper, sql);
                                        if (subRows != null)
                                            foreach (DataRow subRow in subRows)
                                            {
                                                string subLabel = DataRowHelper.SafeGetStr(subRow, "label");
                                                string subValue = DataRowHelper.SafeGetStr(subRow, "value");
                                                if (subLabel == SubPropertyKind.service.ToString())
                                                    item.ServiceProvider = subValue;
                                                else if (subLabel == SubPropertyKind.url.ToString())
                                                    item.Value = subValue;
                                                else if (subLabel == SubPropertyKind.username.ToString() && string.IsNullOrEmpty(item.Value))
                                                    item.Value = subValue;
                                            }
                                        contact.SocialProfiles.Add(item);
                                        break;
                                    }
                                default:
                                    throw new ArgumentException("Who can tell me what the hell is this kind of " + kind.ToString());
                            }
                        }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("SelectAddresses:" + ex.Message, LogLevel.Error);
                }
            }

            /// <summary>
            /// Uses the first non-null thumbnail and falls back to the first non-null full-size
            /// image. The data is cast to byte[]. A cast or query failure is logged, and
            /// PictureData is left as it was.
            /// </summary>
            private void GetImageData(Contact contact)
            {
                try
                {
                    string sql = string.Format(ContactSql.GetThumbImg, contact.Id);
                    List<object> list = SqliteMethods.GetObjList(imageHelper, sql, "data");
                    //ABThumbnailImage
                    bool found = false;
                    if (list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; ++i)
                        {
                            if (!(list[i] is DBNull))
                            {
                                found = true;
                                contact.PictureData = (byte[])list[i];
                                break;
                            }
                        }
                    }
                    // The full-size table is queried only when no usable thumbnail was found.
                    if (!found)
                    {
                        string fullSizeSql = string.Format(ContactSql.GetSrcImg, contact.Id);
                        List<object> fullSizeList = SqliteMethods.GetObjList(imageHelper, fullSizeSql, "data");
                        //ABFullSizeImage
                        if (fullSizeList.Count > 0)
                        {
                            for (int i = 0; i < fullSizeList.Count; ++i)
                            {
                                if (!(fullSizeList[i] is DBNull))
                                {
                                    contact.PictureData = (byte[])fullSizeList[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("获取联系人头像：" + ex.Message, LogLevel.Error);
                }
            }

            /// <summary>
            /// Maps one person row to a Contact and then runs the per-property queries for it.
            /// allAccounts must already be loaded, which GetContacts ensures before calling this.
            /// </summary>
            private Contact ConvertToContact(DataRow row)
            {
                Contact contact = new Contact(manager);
                contact.AccountId = DataRowHelper.SafeGetInt(row, "accountId");
                // The account is matched by the row's StoreID. Without a match, the account fields
                // keep their defaults.
                ContactAccount account = allAccounts.Find(i => i.ID == contact.AccountId);
                if (account != null)
                {
                    contact.AccountName = account.Name;
                    contact.AccountType = account.Type;
                }
                // Creation and modification values are converted to Int64 before the date
                // conversion, so no fractional part is kept. A null value gives DateTime.MinValue.
                contact.CreateTime = row["createTime"] is DBNull ? DateTime.MinValue : DateTimeUtils.DateTimeFrom2001(Convert.ToInt64(row["createTime"]));
                contact.FamilyName = DataRowHelper.SafeGetStr(row, "Last");
                contact.FamilyPronunciation = DataRowHelper.SafeGetStr(row, "LastPro");
                contact.GivenName = DataRowHelper.SafeGetStr(row, "First");
                contact.GivenPronunciation = DataRowHelper.SafeGetStr(row, "FirstPro");
                contact.Id = DataRowHelper.SafeGetInt(row, "id");
                contact.MiddleName = DataRowHelper.SafeGetStr(row, "Middle");
                contact.MiddlePronunciation = DataRowHelper.SafeGetStr(row, "MiddlePro");
                contact.ModifiedTime = row["modifyTime"] is DBNull ? DateTime.MinValue : DateTimeUtils.DateTimeFrom2001(Convert.ToInt64(row["modifyTime"]));
                contact.Prefix = DataRowHelper.SafeGetStr(row, "Prefix");
                contact.Suffix = DataRowHelper.SafeGetStr(row, "Suffix");
                string nickName = DataRowHelper.SafeGetStr(row, "Nickname");
                if (!string.IsNullOrEmpty(nickName))
                    contact.NickNames.Add(nickName);
                string note = DataRowHelper.SafeGetStr(row, "note");
                if (!string.IsNullOrEmpty(note))
                    contact.Notes.Add(note);

                // The birthday column becomes a DateProperty with the fixed label "11". It is also
                // stored in Record.birthday, and it is added before the multi-value dates that
                // SetContactDates appends.
                if (!(row["Birthday"] is DBNull))
                {
                    double dbl = Convert.ToDouble(row["Birthday"]);
                    DateTime dt = DateTimeUtils.DateTimeFrom2001(dbl);
                    int label = 11;
                    Contact.DateProperty item = new Contact.DateProperty(label.ToString(), dt);
                    contact.Dates.ListAdd(item);
                    contact.Record.birthday = dt;
                }

                SetContactDates(contact);

                string org = DataRowHelper.SafeGetStr(row, "org");
                string depart = DataRowHelper.SafeGetStr(row, "depart");
                string job = DataRowHelper.SafeGetStr(row, "JobTitle");
                // An organization entry labelled with the localized "Work" is created only if at
                // least one of organization, department or job title is non-empty.
                if (!string.IsNullOrEmpty(org) || !string.IsNullOrEmpty(depart) || !string.IsNullOrEmpty(job))
                {
                    Contact.OrganizationProperty item = new Contact.OrganizationProperty(ML.GetText("INF_Work", "Work"), org, string.Empty);
                    item.Title = job;
                    item.Department = depart;
                    contact.Organizations.Add(item);
                }

                // Each of these calls runs its own query and catches its own errors, so one
                // failing property kind does not stop the others.
                SetNormalProperties(contact, PropertyKind.PhoneNumber);
                SetNormalProperties(contact, PropertyKind.EmailAddress);
                SetNormalProperties(contact, PropertyKind.Url);
                SetNormalProperties(contact, PropertyKind.RingTone);
                SetNormalProperties(contact, PropertyKind.RelatedName);

                // This call is not wrapped in a try block. A failure here propagates out and ends
                // the GetContacts loop.
                GetGroupsBymemId(contact);

                SetAddresses(contact, PropertyKind.StreetAddress);
                SetAddresses(contact, PropertyKind.IM);
                SetAddresses(contact, PropertyKind.Social);

                GetImageData(contact);

                // The record key is just the contact id, set after every property query has run.
                contact.Record.Key = contact.Id.ToString();

                // The contact's main collections and the contact itself are accepted last, once
                // every property has been loaded.
                contact.Emails.AcceptChanges();
                contact.PhoneNumbers.AcceptChanges();
                contact.IMAddresses.AcceptChanges();
                contact.Sips.AcceptChanges();
                contact.Addresses.AcceptChanges();
                contact.Organizations.AcceptChanges();
                contact.Websites.AcceptChanges();
                contact.NickNames.AcceptChanges();
                contact.Notes.AcceptChanges();
                contact.Dates.AcceptChanges();
                contact.AcceptChanges();
                return contact;
            }

            /// <summary>
            /// Maps an AccountType to its localized display text. These exact strings are later
            /// compared to pick out Other Account entries in SelectAccounts and phone accounts for
            /// CanAdd.
            /// </summary>
            private string GetAccountType(AccountType type)
            {
                switch (type)
                {
                    case AccountType.Aol:
                        return ML.GetText("INF_AOLAccount", "Aol");
                    case AccountType.Exchange:
                        return ML.GetText("INF_ExchangeAccount", "Exchange");
                    case AccountType.Google:
                        return ML.GetText("INF_GmailAccount", "Gmail");
                    case AccountType.iCloud:
                        return ML.GetText("INF_iCloudAccount", "iCloud");
                    case AccountType.Other:
                        return ML.GetText("INF_OtherAccount", "Other Account");
                    case AccountType.Phone:
                        return ML.GetText("INF_PhoneAccount", "iDevice");
                    case AccountType.Yahoo:
                        return ML.GetText("INF_YahooAccount", "Yahoo");
                    case AccountType.Facebook:
                        return ML.GetText("INF_FacebookAccount", "Facebook");
                    default:
                        return ML.GetText("INF_OtherAccount", "Other Account");
                }
            }

            /// <summary>
            /// Returns the name unchanged if it is unused. Otherwise it appends _1, _2 and so on
            /// until a free name is found, and records the chosen name. Example: three "Facebook"
            /// requests give "Facebook", "Facebook_1" and "Facebook_2".
            /// </summary>
            private string GetAccountName(string str)
            {
                if (!accountNameList.Contains(str))
                {
                    accountNameList.Add(str);
                    return str;
                }
                int index = 1;
                while (true)
                {
                    string name = str + "_" + index.ToString();
                    if (!accountNameList.Contains(name))
                    {
                        accountNameList.Add(name);
                        return name;
                    }
                    ++index;
                }
            }
        }

        /// <summary>
        /// Thin wrappers over SqliteHelper.ExecuteDataTable that use parameters only when an array
        /// is given.
        /// </summary>
        private class SqliteMethods
        {
            public SqliteMethods()
            {
            }

            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, string columnName)
            {
                return GetObjList(sqlHelper, sql, null, columnName);
            }
            /// <summary>
            /// Returns one column's value from every row, with DBNull values kept, or an empty list
            /// when there are no rows. It throws ArgumentException when no table comes back.
            /// </summary>
            public static List<object> GetObjList(SqliteHelper sqlHelper, string sql, SQLiteParameter[] sqlParams, string columnName)
            {
                List<object> itemList = new List<object>();
                DataTable dt;
                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                {
                    dt = sqlHelper.ExecuteDataTable(sql);
                }
                if (dt != null)
                {
                    if (dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            itemList.Add(row[columnName]);
                        }
                    }
                    return itemList;
                }
                else
                {
                    throw new ArgumentException("获取列表失败！: " + sql);
                }
            }


            /// <summary>
            /// Unlike GetObjList, this returns null rather than throwing when no table comes back.
            /// Every caller checks for null before looping.
            /// </summary>
            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql)
            {
                return GetDatarows(sqlHelper, sql, null);
            }
            public static DataRowCollection GetDatarows(SqliteHelper sqlHelper, string sql, SQLiteParameter[] sqlParams)
            {
                DataTable dt;
                if (sqlParams != null)
                {
                    dt = sqlHelper.ExecuteDataTable(sql, sqlParams);
                }
                else
                {
                    dt = sqlHelper.ExecuteDataTable(sql);
                }
                if (dt != null && dt.Rows != null)
                    return dt.Rows;
                return null;
            }

        }
    }
}
