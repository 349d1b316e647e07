/*
 * Loads an iPhone's accounts, contact groups and contacts from local SQLite copies of its
 * databases into the in-memory lists of an AppleiOSDatabaseBackup. CopyDataBaseFromDevice runs as
 * the worker step of ThreadBase: it opens an ExtractData over the database files, then reads
 * accounts, groups and contacts in that order, calling CheckAbort between stages and raising a
 * Reset change notification for each list. ExtractData caches the account list before building
 * groups and contacts, because each group and contact is matched to an account by its store id.
 * ContactSql holds the query texts, SqlQuery wraps their execution, and the enums give the
 * property codes, query variants, account kinds and entry keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace SYRENIX
{
    /// <summary>
    /// Worker that fills the backup's account, group and contact lists from the database files
    /// whose paths come from the device connection of the backup passed to the constructor.
    /// </summary>
    class CopyiOSDatabase: ThreadBase
    {
        #region ---   Variables   ---
        /// <summary>
        /// Target of the copy; its DeviceCon supplies the file paths and iOS version, and its lists
        /// receive the results.
        /// </summary>
        AppleiOSDatabaseBackup _backup;
        /// <summary>
        /// Chooses which query variant ExtractData runs; it starts as eAlliPhone and nothing in
        /// this class reassigns it, so the full clear-and-reload path is the one taken.
        /// </summary>
        GetiPhoneType _type = GetiPhoneType.eAlliPhone;

        /// <summary>
        /// Full path of the address book database file; ExtractData opens it twice, once for
        /// contacts and once for account name lookups.
        /// </summary>
        private string SqliteAddressBook { get { return _backup.DeviceCon.DeviceType.Address.FullAddress; } }
        /// <summary>
        /// Full path of the second database file; ExtractData requires it to exist and runs the
        /// contact image queries against it.
        /// </summary>
        private string SqliteCallHistory { get { return _backup.DeviceCon.DeviceType.CallHistory.FullAddress; } }
        private string SqliteSms { get { return _backup.DeviceCon.DeviceType.SMS.FullAddress; } }

        #endregion

        #region ---   Constructors   ---
        /// <summary>
        /// Only stores the backup; no file is opened until CopyDataBaseFromDevice creates an
        /// ExtractData.
        /// </summary>
        public CopyiOSDatabase(AppleiOSDatabaseBackup b)
        {
            _backup = b;
        }
        #endregion

        #region ---   Public Functions   ---
        /// <summary>
        /// Copy iPhone DataBase
        /// </summary>
        protected override bool CopyDataBaseFromDevice(Object prama)
        {
            // The using block disposes all three database handles when the reads finish or an
            // exception leaves the block; if the file check in the ExtractData constructor throws,
            // nothing below runs and no list is cleared.
            using (ExtractData data = new ExtractData(this, _backup))
            {
                // Only a full reload empties the lists first; the other query variants would add
                // their rows on top of what is already loaded.
                if (_type == GetiPhoneType.eAlliPhone)
                {
                    _backup.ContactList.ListClear();
                    _backup.GroupList.ListClear();
                    _backup.AccountList.Clear();
                }

                #region ------   Get Accounts   ------
                // The public overload builds the account list and assigns display names; the rows
                // are copied into the backup one by one.
                List<ContactAccount> cList = data.GetAccounts(_type);
                CheckAbort();
                foreach (ContactAccount account in cList)
                {
                    _backup.AccountList.Add(account);
                }

                // One Reset notification after all accounts are added, rather than one per item,
                // so listeners rebuild once.
                _backup.AccountList.InvokeCategoryChanged(ChangeKind.Reset);
                CheckAbort();
                #endregion

                #region ------   Get Groups   -----
                // Groups are read after accounts; inside GetGroups the cached account list is
                // filled on first use so each group can pick up its account name and type.
                List<ContactGroup> groupList = data.GetGroups(_type);
                CheckAbort();
                foreach (ContactGroup item in groupList)
                {
                    _backup.GroupList.ListAdd(item);
                    // Refresh is called again after the group joins the backup list, in addition
                    // to the call made while the group was built.
                    item.Refresh();
                }
                CheckAbort();
                #endregion

                #region ------   Get Contacts   -----
                // Contacts are read last; each one is fully built, with all its sub-records,
                // before being returned in the list.
                List<Contact> contactList = data.GetContacts(_type);
                CheckAbort();
                foreach (Contact item in contactList)
                {
                    _backup.ContactList.ListAdd(item);
                    item.Refresh();
                }
                #endregion
            }

            // The group and contact notifications are raised only after the database handles have
            // been disposed, once both lists are complete.
            _backup.GroupList.InvokeCategoryChanged(ChangeKind.Reset);
            _backup.ContactList.InvokeCategoryChanged(ChangeKind.Reset);
            // Reports successful completion to the thread base before the method returns true.
            Finish(true);
            return true;
        }

        #endregion

        #region ---   Classes   ---

        /// <summary>
        /// Owns the open database handles and the per-run caches; its read methods map rows into
        /// ContactAccount, ContactGroup and Contact objects.
        /// </summary>
        private class ExtractData : IDisposable
        {
            #region ---   Variables   ---
            /// <summary>
            /// Two of these handles open the same address book file: _sqliteAddressBook runs the
            /// main queries and _sqliteAccounts serves the per-account name lookups.
            /// </summary>
            SqliteDatabase _sqliteCallHistory, _sqliteAddressBook, _sqliteAccounts;
            AppleiOSDatabaseBackup _backup;
            /// <summary>
            /// Account list cached by the first GetGroups or GetContacts call and reused to resolve
            /// a store id to an account name and type.
            /// </summary>
            List<ContactAccount> _accounts;
            CopyiOSDatabase _copy;
            /// <summary>
            /// Names already handed out during the current GetAccounts pass; GetUniqueName checks
            /// it to add numeric suffixes, and GetAccounts clears it at the start of each pass.
            /// </summary>
            List<string> _AddressNameList;
            /// <summary>
            /// Device iOS version; its Major number decides how account identifiers are parsed in
            /// DetectKind.
            /// </summary>
            Version _vision ;
            /// <summary>
            /// Number of accounts of the Unknown type name already placed at the end of the list in
            /// GetAccounts; new accounts of other types are inserted before that block.
            /// </summary>
            int _callHistoryCount = 0;
            #endregion

            /// <summary>
            /// Fails with ArgumentException when either the address book or the second database
            /// file is missing, before any handle is opened.
            /// </summary>
            public ExtractData(CopyiOSDatabase copy, AppleiOSDatabaseBackup b)
            {
                if (!System.IO.File.Exists(copy.SqliteAddressBook) || !System.IO.File.Exists(copy.SqliteCallHistory))
                {
                    throw new ArgumentException("Some WorkSpaces are lost,Please update the WorkSpace again,then try it");
                }

                _sqliteAddressBook = new SqliteDatabase(copy.SqliteAddressBook);
                _sqliteAccounts = new SqliteDatabase(copy.SqliteAddressBook);
                _sqliteCallHistory = new SqliteDatabase(copy.SqliteCallHistory);
                _backup = b;
                _copy = copy;
                _AddressNameList = new List<string>();
                _vision = b.DeviceCon.DeviceVersionDetail;
            }

            /// <summary>
            /// Finalizer path for when Dispose was never called; it releases the handles through
            /// the same method.
            /// </summary>
            ~ExtractData()
            {
                Dispose(false);
            }

            /// <summary>
            /// Suppressing finalization after an explicit dispose keeps the finalizer from running
            /// again on handles already released.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Each handle is disposed and then set to null, so a second call, from either the
            /// finalizer or another Dispose, finds nothing left to release.
            /// </summary>
            public void Dispose(bool disposing)
            {
                if (_sqliteCallHistory != null)
                {
                    _sqliteCallHistory.Dispose();
                    _sqliteCallHistory = null;
                }

                if (_sqliteAddressBook != null)
                {
                    _sqliteAddressBook.Dispose();
                    _sqliteAddressBook = null;
                }

                if (_sqliteAccounts != null)
                {
                    _sqliteAccounts.Dispose();
                    _sqliteAccounts = null;
                }
                 
            }

            #region ---   Handle Contact   ---
            /// <summary>
            /// Picks the contact query for the requested variant, then turns each row into a fully
            /// populated Contact through GetSimpleContact.
            /// </summary>
            public List<Contact> GetContacts(GetiPhoneType type)
            {
                string sql = ContactSql.SelectContacts;
                switch (type)
                {
                    case GetiPhoneType.eAlliPhone:
                        sql = ContactSql.SelectContacts;
                        break;
                    case GetiPhoneType.eLocalContact:
                        sql = ContactSql.SelectLocalContacts;
                        break;
                    case GetiPhoneType.eInternetMail:
                        sql = ContactSql.SelectMailContacts;
                        break;
                }

                List<Contact> list = new List<Contact>();
                try
                {
                    // The account cache must exist before GetSimpleContact runs, since every
                    // contact looks up its store id in it.
                    if (_accounts == null) _accounts = GetAccounts(GetiPhoneType.eAlliPhone, false);

                    // GetRows returns null when no table comes back, so the null check skips the
                    // loop and an empty list is returned.
                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, sql);
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            Contact contact = GetSimpleContact(row);
                            list.Add(contact);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown while building a single contact, ends
                    // the loop; it is logged and the contacts gathered so far are returned.
                    MLB.Log(ex.Message, LogType.Error);
                }
                return list;
            }
            #endregion

            #region ---   Handle Account   ---
            /// <summary>
            /// Public entry used by the copy thread; it forwards with resolveNames set to true.
            /// </summary>
            public List<ContactAccount> GetAccounts(GetiPhoneType type)
            {
                return GetAccounts(type, true);
            }

            /// <summary>
            /// Runs the account query for the given variant and maps each row through GetAccount,
            /// keeping accounts of the Unknown type name at the end of the list. Both the name list
            /// and the trailing count are reset first, so each call produces names and ordering as
            /// if it were the first.
            /// </summary>
            private List<ContactAccount> GetAccounts(GetiPhoneType type, bool resolveNames)
            {
                _AddressNameList.Clear();
                _callHistoryCount = 0;
                string sql = string.Empty;
                // The query set depends on whether the address book has a separate account table;
                // both the second handle being open and the table existing are required, otherwise
                // the legacy queries are used.
                bool hasAccountTable = _sqliteAccounts.IsOpen && _sqliteAddressBook.TableExists(Strings.Get(1644));
                if (hasAccountTable)
                {
                    switch (type)
                    {
                        case GetiPhoneType.eAlliPhone:
                            sql = ContactSql.SelectAllAccounts;
                            break;
                        case GetiPhoneType.eLocalContact:
                            sql = ContactSql.SelectLocalAccounts;
                            break;
                        case GetiPhoneType.eInternetMail:
                            sql = ContactSql.SelectMailAccounts;
                            break;
                    }
                }
                else
                {
                    switch (type)
                    {
                        case GetiPhoneType.eAlliPhone:
                            sql = ContactSql.SelectAllAccountsLegacy;
                            break;
                        case GetiPhoneType.eLocalContact:
                            sql = ContactSql.SelectLocalAccountsLegacy;
                            break;
                        case GetiPhoneType.eInternetMail:
                            sql = ContactSql.SelectMailAccountsLegacy;
                            break;
                    }
                }

                List<ContactAccount> list = new List<ContactAccount>();
                try
                {
                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, sql);
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            ContactAccount account = GetAccount(row, hasAccountTable);
                            // This compares against the same localized text that GetTypeName
                            // returns for AccountKind.Unknown, so unknown-kind accounts are
                            // appended and counted.
                            if (StringClass.EqualsStr(account.TypeName, L.Get(Strings.Get(1663), Strings.Get(1696))))
                            {
                                list.Add(account);
                                _callHistoryCount++;
                            }
                            else
                            {
                                // Inserts ahead of the trailing Unknown block. Example: rows A, U,
                                // B where only U is Unknown give [A], then [A, U] with count 1,
                                // then B goes in at index 2 - 1 = 1, giving [A, B, U].
                                list.Insert(list.Count - _callHistoryCount, account);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and whatever accounts were already added are
                    // returned, so the caller can receive a partial list.
                    MLB.Log(ex.Message, LogType.Error);
                }
                return list;
            }

            /// <summary>
            /// Builds one account from a row; its kind starts as Remote and is changed to Local
            /// only for source type 0.
            /// </summary>
            private ContactAccount GetAccount(DataRow row, bool hasAccountTable)
            {
                ContactAccount account = new ContactAccount();
                account.Kind = AccountSourceType.Remote;
                account.Id = SQLLib.GetString(row, Strings.Get(1732));
                string name = SQLLib.GetString(row, Strings.Get(1723));
                string identifier = SQLLib.GetString(row, Strings.Get(1765));
                string accountId = string.Empty;
                string accountName = string.Empty;
                // Only the account-table schema carries a separate account id, which is then used
                // to look up a stored account name.
                if (hasAccountTable)
                {
                    accountId = SQLLib.GetString(row, Strings.Get(1786));
                    if (!string.IsNullOrEmpty(accountId))
                    {
                        // A failed name lookup is ignored, leaving accountName empty, so the
                        // naming below falls back to generated names.
                        try
                        {
                            SQLiteParameter[] parameters = new SQLiteParameter[1];
                            parameters[0] = new SQLiteParameter(Strings.Get(1981), accountId);
                            accountName = Convert.ToString(_sqliteAccounts.GetScalar(Strings.Get(1821), parameters));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                int sourceType = SQLLib.GetInt(row, Strings.Get(1992));
                // A non-null value in this column that contains both marker strings classifies the
                // account as Social and returns at once, skipping the source-type switch and the
                // Id fallback at the end.
                if (!(row[Strings.Get(2001)] is DBNull))
                {
                    string value = row[Strings.Get(2001)].ToString();
                    if (value.Contains(Strings.Get(2016)) && value.Contains(Strings.Get(2025)))
                    {
                        account.TypeName = GetTypeName(AccountKind.Social);
                        account.Name = GetUniqueName(Strings.Get(2042));
                        account.IsLocal = false;
                        return account;
                    }
                }

                switch (sourceType)
                {
                    // Source type 0 is the local store; its fixed name is recorded directly in the
                    // name list so later generated names avoid it, but it does not pass through
                    // GetUniqueName itself.
                    case 0:
                        account.TypeName = GetTypeName(AccountKind.Local);
                        account.Kind = AccountSourceType.Local;
                        account.Name = Strings.Get(615);
                        _AddressNameList.Add(account.Name);
                        break;
                    // Source type 1 prefers the name found in the account table and otherwise
                    // derives a unique name from the row's name plus a fixed suffix.
                    case 1:
                        account.TypeName = GetTypeName(AccountKind.Exchange);
                        if (!string.IsNullOrEmpty(accountName))
                        {
                            account.Name = accountName;
                        }
                        else
                        {
                            account.Name = GetUniqueName(name + Strings.Get(2059));
                        }
                        break;
                    // Every other source type is classified from the identifier text, and the
                    // parsed display name is used when no stored account name exists.
                    default:
                        string displayName = string.Empty;
                        account.TypeName = GetTypeName(DetectKind(identifier, ref displayName));
                        if (!string.IsNullOrEmpty(accountName))
                        {
                            account.Name = accountName;
                        }
                        else
                        {
                            // Falls back to the localized type name, made unique; for example two
                            // unnamed accounts of the same type get the type name and then the
                            // type name with "-1".
                            account.Name = !string.IsNullOrEmpty(displayName) ? displayName : GetUniqueName(account.TypeName);
                        }
                        break;
                }

                // IsLocal is decided by comparing the localized type names, so it is true only
                // when the kind resolved to Local.
                account.IsLocal = StringClass.EqualsStr(account.TypeName, GetTypeName(AccountKind.Local));
                // Accounts whose row has no id take the account-table id instead, so the store-id
                // lookups for groups and contacts can still match.
                if (string.IsNullOrEmpty(account.Id)) account.Id = accountId;
                return account;
            }

            /// <summary>
            /// Chooses the identifier format by iOS major version: 5 uses the legacy parser, 6 and
            /// 7 the newer one, and any other version gives Unknown with an empty display name.
            /// </summary>
            private AccountKind DetectKind(string identifier, ref string displayName)
            {
                switch (_vision.Major)
                {
                    case 5:
                        return ParseLegacyIdentifier(identifier, ref displayName);
                    case 6:
                    case 7:
                        return ParseIdentifier(identifier, ref displayName);
                    default:
                        displayName = string.Empty;
                        return AccountKind.Unknown;
                }
            }

            /// <summary>
            /// Newer identifier format: a Cloud marker anywhere wins; otherwise, when a second
            /// marker is present, the host is cut from the first part that contains one of two
            /// separators and the host text picks the mail service kind.
            /// </summary>
            private AccountKind ParseIdentifier(string identifier, ref string displayName)
            {
                AccountKind kind = AccountKind.Unknown;
                displayName = string.Empty;
                if (identifier.Contains(Strings.Get(2078)))
                {
                    kind = AccountKind.Cloud;
                }
                else
                {
                    // The split result is only used inside the branch below; empty pieces are
                    // dropped.
                    string[] parts = identifier.Split(new string[] { Strings.Get(2105) }, StringSplitOptions.RemoveEmptyEntries);
                    if (identifier.Contains(Strings.Get(2108)))
                    {
                        string host = string.Empty;
                        foreach (string part in parts)
                        {
                            if (part.Contains(Strings.Get(2125)))
                            {
                                // The host starts three characters past where this marker begins
                                // and ends before the last occurrence of the closing marker; the
                                // start + 3 < end test requires at least one host character.
                                int start = part.IndexOf(Strings.Get(2125));
                                int end = part.LastIndexOf(Strings.Get(2132));
                                if (start + 3 < end)
                                {
                                    host = part.Substring(start + 3, end - start - 3);
                                    // The display name is the whole part with the marker replaced
                                    // by the separator text, and the first part that yields a host
                                    // ends the loop.
                                    displayName = part.Replace(Strings.Get(2125), Strings.Get(2135));
                                    break;
                                }
                            }
                            if (part.Contains(Strings.Get(2138)))
                            {
                                // Same extraction as above with a five-character offset for the
                                // other marker.
                                int start = part.IndexOf(Strings.Get(2138));
                                int end = part.LastIndexOf(Strings.Get(2132));
                                if (start + 5 < end)
                                {
                                    host = part.Substring(start + 5, end - start - 5);
                                    displayName = part.Replace(Strings.Get(2138), Strings.Get(2135));
                                    break;
                                }
                            }
                        }

                        // The host is lowercased before matching; MailServiceOne is tested before
                        // MailServiceThree, so a host containing both texts becomes
                        // MailServiceOne, and a host matching neither stays Unknown.
                        if (!string.IsNullOrEmpty(host))
                        {
                            if (host.ToLower().Contains(Strings.Get(2149)))
                            {
                                kind = AccountKind.MailServiceOne;
                            }
                            else if (host.ToLower().Contains(Strings.Get(2160)))
                            {
                                kind = AccountKind.MailServiceThree;
                            }
                        }
                    }
                }
                return kind;
            }

            /// <summary>
            /// Legacy identifier format: only identifiers starting with one of two prefixes and
            /// containing the separator are parsed; anything else returns Unknown with an empty
            /// display name.
            /// </summary>
            private AccountKind ParseLegacyIdentifier(string identifier, ref string displayName)
            {
                AccountKind kind = AccountKind.Unknown;
                if ((identifier.StartsWith(Strings.Get(2167)) || identifier.StartsWith(Strings.Get(2182))) && identifier.Contains(Strings.Get(2135)))
                {
                    // The split is at the first separator, so the user part holds no separator and
                    // everything after it, including any later separators, belongs to the host.
                    int index = identifier.IndexOf(Strings.Get(2135));
                    string user = identifier.Substring(0, index);
                    string host = identifier.Substring(index + 1);
                    int slash = host.IndexOf(Strings.Get(2105));
                    // The host is cut at the first occurrence of this text, so a trailing path
                    // does not reach the dot-separated label check.
                    if (slash >= 0) host = host.Substring(0, slash);
                    string[] hostParts = host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string part in hostParts)
                    {
                        // Cloud is detected only when a whole dot-separated host label equals the
                        // marker, compared in lower case, not when the marker is just part of a
                        // label.
                        if (StringClass.EqualsStr(part.ToLower(), Strings.Get(2199)))
                        {
                            kind = AccountKind.Cloud;
                            break;
                        }
                    }

                    // Both prefixes are removed wherever they occur in the user part, not only at
                    // its start.
                    user = user.Replace(Strings.Get(2167), string.Empty);
                    user = user.Replace(Strings.Get(2182), string.Empty);
                    string domain = string.Empty;
                    if (user.Contains(Strings.Get(2138)))
                    {
                        // The domain runs from the first marker to the end of the user part,
                        // lowercased; the display name is the user part with that marker swapped
                        // for the separator.
                        domain = user.Substring(user.IndexOf(Strings.Get(2138))).ToLower();
                        displayName = user.Replace(Strings.Get(2138), Strings.Get(2135));
                    }
                    else if (user.Contains(Strings.Get(2125)))
                    {
                        domain = user.Substring(user.IndexOf(Strings.Get(2125))).ToLower();
                        displayName = user.Replace(Strings.Get(2125), Strings.Get(2135));
                    }
                    else
                    {
                        displayName = string.Empty;
                    }

                    // A Cloud result from the host keeps priority; otherwise the domain texts are
                    // tried in the order MailServiceTwo, MailServiceThree, MailServiceOne and the
                    // first match wins.
                    if (!string.IsNullOrEmpty(domain) && kind != AccountKind.Cloud)
                    {
                        if (domain.Contains(Strings.Get(2212)))
                        {
                            kind = AccountKind.MailServiceTwo;
                        }
                        else if (domain.Contains(Strings.Get(2160)))
                        {
                            kind = AccountKind.MailServiceThree;
                        }
                        else if (domain.Contains(Strings.Get(2149)))
                        {
                            kind = AccountKind.MailServiceOne;
                        }
                    }
                    return kind;
                }

                displayName = string.Empty;
                return AccountKind.Unknown;
            }

            /// <summary>
            /// Maps a kind to its localized type name; Unknown and any unlisted value share one
            /// text, which GetAccounts uses to detect accounts for the trailing block.
            /// </summary>
            private string GetTypeName(AccountKind kind)
            {
                switch (kind)
                {
                    case AccountKind.MailServiceThree:
                        return L.Get(Strings.Get(2877), Strings.Get(2906));
                    case AccountKind.Exchange:
                        return L.Get(Strings.Get(2913), Strings.Get(2952));
                    case AccountKind.MailServiceOne:
                        return L.Get(Strings.Get(2969), Strings.Get(3002));
                    case AccountKind.Cloud:
                        return L.Get(Strings.Get(3013), Strings.Get(3048));
                    case AccountKind.Unknown:
                        return L.Get(Strings.Get(1663), Strings.Get(1696));
                    case AccountKind.Local:
                        return L.Get(Strings.Get(626), Strings.Get(659));
                    case AccountKind.MailServiceTwo:
                        return L.Get(Strings.Get(3061), Strings.Get(1329));
                    case AccountKind.Social:
                        return L.Get(Strings.Get(3094), Strings.Get(2042));
                    default:
                        return L.Get(Strings.Get(1663), Strings.Get(1696));
                }
            }

            /// <summary>
            /// Returns the name unchanged on first use; otherwise it tries "-1", "-2" and so on
            /// until a free one is found. For example, with "Mail" and "Mail-1" taken, the next
            /// request for "Mail" returns "Mail-2". Every returned name is recorded.
            /// </summary>
            private string GetUniqueName(string name)
            {
                if (!_AddressNameList.Contains(name))
                {
                    _AddressNameList.Add(name);
                    return name;
                }
                else
                {
                    int i = 1;
                    while (true)
                    {
                        string uniqueName = name + "-" + i.ToString();
                        if (!_AddressNameList.Contains(uniqueName))
                        {
                            _AddressNameList.Add(uniqueName);
                            return uniqueName;
                        }
                        i++;
                    }
                }
            }
            #endregion

            #region ---   Handle Group   ---
            /// <summary>
            /// Same pattern as GetContacts: choose the query variant, make sure the account cache
            /// exists, then build each group through GetGroup.
            /// </summary>
            public List<ContactGroup> GetGroups(GetiPhoneType type)
            {
                // If the variant matches none of the cases the query stays empty; the resulting
                // failure is caught below and an empty list is returned.
                string sql = string.Empty;
                switch (type)
                {
                    case GetiPhoneType.eAlliPhone:
                        sql = ContactSql.SelectGroups;
                        break;
                    case GetiPhoneType.eLocalContact:
                        sql = ContactSql.SelectLocalGroups;
                        break;
                    case GetiPhoneType.eInternetMail:
                        sql = ContactSql.SelectMailGroups;
                        break;
                }

                List<ContactGroup> list = new List<ContactGroup>();
                try
                {
                    if (_accounts == null) _accounts = GetAccounts(GetiPhoneType.eAlliPhone, false);

                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, sql);
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            ContactGroup group = GetGroup(row);
                            list.Add(group);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MLB.Log(ex.Message, LogType.Error);
                }
                return list;
            }

            /// <summary>
            /// Builds one group from a row, attaches its account name and type by store id, and
            /// loads its member row ids with a second query.
            /// </summary>
            private ContactGroup GetGroup(DataRow row)
            {
                string name = SQLLib.GetString(row, Strings.Get(1723));
                ContactGroup group = new ContactGroup(_backup, name);
                group.RowId = SQLLib.GetInt(row, Strings.Get(1732));
                // The record id combines a fixed prefix with the group's row id.
                group.Record.RecordId = Strings.Get(1737) + group.RowId.ToString();
                group.StoreId = SQLLib.GetString(row, Strings.Get(1750));

                // A group whose store id matches no cached account keeps its default account name
                // and type.
                ContactAccount account = _accounts.Find(a => a.Id == group.StoreId);
                if (account != null)
                {
                    group.AccountName = account.Name;
                    group.AccountType = account.TypeName;
                }

                string sql = string.Format(ContactSql.SelectGroupMembers, group.RowId);
                // GetColumnValues throws when no table is returned; that propagates to GetGroups,
                // which logs it and returns the groups built so far.
                List<object> members = SqlQuery.GetColumnValues(_sqliteAddressBook, sql, Strings.Get(1732));
                // Members are normalized to integer text, so a stored value such as 42 becomes
                // "42" whatever numeric type the database returned.
                group.Record.members = members.ConvertAll(member => Convert.ToInt32(member).ToString());
                group.MemberCount = members.Count;
                group.Refresh();
                return group;
            }
            #endregion

            #region ---   Handle Contact Details   ---
            /// <summary>
            /// Converts a stored label into the text kept on the contact. A label wrapped in the
            /// two markers is unwrapped and parsed as a standard label; a recognized one is
            /// returned as its numeric code in text, otherwise the bare key is returned. Other
            /// labels are returned as they are, with an empty label replaced by a localized
            /// default.
            /// </summary>
            private string GetLabelText(string label)
            {
                string text = string.Empty;
                if (label.StartsWith(Strings.Get(2223)) && label.EndsWith(Strings.Get(2232)))
                {
                    // Replace removes every occurrence of each marker, not only the leading and
                    // trailing ones.
                    string key = label.Replace(Strings.Get(2223), string.Empty);
                    key = key.Replace(Strings.Get(2232), string.Empty);
                    StandardLabel standard = LabelHelper.Parse(key);
                    // A parse result of 0 counts as recognized only when the key equals one
                    // specific text; any other key that parses to 0 is kept as a custom label.
                    if ((int)standard != 0 || StringClass.EqualsStr(key, Strings.Get(914)))
                    {
                        text = ((int)standard).ToString();
                    }
                    else
                    {
                        text = key;
                        // Custom keys are registered with the backup's label store; numeric
                        // standard codes on the branch above are not registered.
                        _backup.Labels.GetLabel(text);
                    }
                    return text;
                }

                if (string.IsNullOrEmpty(label))
                {
                    text = L.Get(Strings.Get(925), Strings.Get(914));
                }
                else
                {
                    text = label;
                }
                // Unwrapped and default labels are registered too; the call's return value is not
                // used.
                _backup.Labels.GetLabel(text);
                return text;
            }

            /// <summary>
            /// Reads every multi-value row of one property for a contact and adds it to the
            /// matching collection, giving each item a record id built from the property code, the
            /// contact row id and the row identifier.
            /// </summary>
            private void ReadLabeledValues(Contact contact, MultiValueProperty property)
            {
                try
                {
                    List<SQLiteParameter> paramCol = new List<SQLiteParameter>();
                    paramCol.Add(new SQLiteParameter(Strings.Get(2241), contact.RowId));
                    // The enum value is the numeric property code that the multi-value query
                    // filters on.
                    paramCol.Add(new SQLiteParameter(Strings.Get(2260), (int)property));

                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, ContactSql.SelectMultiValues, paramCol.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            Contact.LabeledValue item = GetLabeledValue(row);
                            int identifier = SQLLib.GetInt(row, Strings.Get(2279));

                            switch (property)
                            {
                                case MultiValueProperty.Url:
                                    // The literal codes in these record ids equal the enum values
                                    // of the properties they handle (Url 22, Email 4, Phone 3,
                                    // RelatedName 23).
                                    item.Record.RecordId = string.Format(Strings.Get(2300), 22, contact.RowId, identifier);
                                    contact.Urls.Add(item);
                                    break;
                                case MultiValueProperty.Email:
                                    item.Record.RecordId = string.Format(Strings.Get(2300), 4, contact.RowId, identifier);
                                    contact.Emails.Add(item);
                                    break;
                                case MultiValueProperty.Phone:
                                    item.Record.RecordId = string.Format(Strings.Get(2300), 3, contact.RowId, identifier);
                                    contact.Phones.Add(item);
                                    break;
                                case MultiValueProperty.RelatedName:
                                    item.Record.RecordId = string.Format(Strings.Get(2300), 23, contact.RowId, identifier);
                                    contact.RelatedNames.Add(item);
                                    break;
                                case MultiValueProperty.Extra:
                                    // Extra values are not stored as items; each non-empty value
                                    // is appended to ExtraValues followed by a separator, so two
                                    // values a and b leave the text as a, separator, b, separator.
                                    if (!string.IsNullOrEmpty(item.Value))
                                    {
                                        contact.ExtraValues = contact.ExtraValues + item.Value + Strings.Get(2105);
                                    }
                                    break;
                                default:
                                    // This throw is caught by the method's own handler, so an
                                    // unsupported property only produces a log entry.
                                    throw new ArgumentException(property.ToString() + Strings.Get(2323));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining rows for this property but keeps items
                    // already added, and the other properties are still read.
                    MLB.Log(Strings.Get(2364) + ex.Message + Strings.Get(2405) + property.ToString(), LogType.Error);
                }
            }

            /// <summary>
            /// Turns a multi-value row into a labeled value, normalizing the label through
            /// GetLabelText and keeping the row id.
            /// </summary>
            private Contact.LabeledValue GetLabeledValue(DataRow row)
            {
                string label = SQLLib.GetString(row, Strings.Get(2410));
                string value = SQLLib.GetString(row, Strings.Get(2421));
                string labelText = GetLabelText(label);
                Contact.LabeledValue item = new Contact.LabeledValue(labelText, value);
                item.RowId = SQLLib.GetInt(row, Strings.Get(2432));
                return item;
            }

            /// <summary>
            /// Reads the extra date rows for a contact; the code 12 is the value of
            /// MultiValueProperty.Date.
            /// </summary>
            private void ReadDates(Contact contact)
            {
                try
                {
                    List<SQLiteParameter> paramCol = new List<SQLiteParameter>();
                    paramCol.Add(new SQLiteParameter(Strings.Get(2241), contact.RowId));
                    paramCol.Add(new SQLiteParameter(Strings.Get(2260), 12));

                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, ContactSql.SelectMultiValues, paramCol.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            // Rows whose value is null are skipped; the others hold seconds on
                            // Apple's time scale and are converted with
                            // DateTimeHelper.FromAppleTime.
                            if (!(row[Strings.Get(2421)] is DBNull))
                            {
                                double seconds = Convert.ToDouble(row[Strings.Get(2421)]);
                                DateTime date = DateTimeHelper.FromAppleTime(seconds);
                                string label = SQLLib.GetString(row, Strings.Get(2410));
                                int identifier = SQLLib.GetInt(row, Strings.Get(2279));
                                string labelText = GetLabelText(label);
                                Contact.DateEntry entry = new Contact.DateEntry(labelText, date);
                                entry.Record.RecordId = string.Format(Strings.Get(2439), contact.RowId, identifier);
                                contact.Dates.Add(entry);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MLB.Log(ex.Message + Strings.Get(2460), LogType.Error);
                }
            }

            /// <summary>
            /// Adds one membership per group row of the contact and then accepts the changes, so
            /// the loaded memberships are the unchanged baseline.
            /// </summary>
            private void ReadGroupMemberships(Contact contact)
            {
                string sql = string.Format(ContactSql.SelectContactGroups, contact.RowId);
                // This method has no handler of its own: a failing query propagates through
                // GetSimpleContact to GetContacts, which logs it and stops reading further
                // contacts.
                DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, sql);
                if (rows != null)
                {
                    foreach (DataRow row in rows)
                    {
                        int groupId = SQLLib.GetInt(row, Strings.Get(1732));
                        Contact.GroupMembership membership = new Contact.GroupMembership(contact);
                        membership.GroupId = groupId;
                        contact.GroupMemberships.Add(membership);
                    }
                }
                contact.GroupMemberships.AcceptChanges();
            }

            /// <summary>
            /// Reads structured multi-value properties whose details sit in a separate entries
            /// table, fetching those entries by the value row id and assigning them by key name.
            /// </summary>
            private void ReadEntries(Contact contact, MultiValueProperty property)
            {
                try
                {
                    List<SQLiteParameter> paramCol = new List<SQLiteParameter>();
                    paramCol.Add(new SQLiteParameter(Strings.Get(2241), contact.RowId));
                    paramCol.Add(new SQLiteParameter(Strings.Get(2260), (int)property));

                    DataRowCollection rows = SqlQuery.GetRows(_sqliteAddressBook, ContactSql.SelectMultiValues, paramCol.ToArray());
                    if (rows != null)
                    {
                        foreach (DataRow row in rows)
                        {
                            string label = SQLLib.GetString(row, Strings.Get(2410));
                            // The value row id links the entries query for this value; the
                            // identifier goes into the record id.
                            int rowId = SQLLib.GetInt(row, Strings.Get(2432));
                            int identifier = SQLLib.GetInt(row, Strings.Get(2279));

                            switch (property)
                            {
                                case MultiValueProperty.Address:
                                    {
                                        string labelText = GetLabelText(label);
                                        Contact.AddressEntry address = new Contact.AddressEntry(labelText);
                                        address.RowId = rowId;
                                        address.Record.RecordId = string.Format(Strings.Get(2300), 5, contact.RowId, identifier);
                                        string entrySql = string.Format(ContactSql.SelectEntriesByValue, rowId);
                                        DataRowCollection entries = SqlQuery.GetRows(_sqliteAddressBook, entrySql);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = SQLLib.GetString(entry, Strings.Get(2410));
                                                string value = SQLLib.GetString(entry, Strings.Get(2421));
                                                // Keys are compared with the names of EntryKey
                                                // members, not their numbers; unmatched keys are
                                                // ignored and unset fields keep their defaults.
                                                if (StringClass.EqualsStr(key, EntryKey.VL.ToString()))
                                                {
                                                    address.Street = value;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.LL.ToString()))
                                                {
                                                    address.City = value;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.WL.ToString()))
                                                {
                                                    address.State = value;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.QL.ToString()))
                                                {
                                                    address.ZipCode = value;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.BL.ToString()))
                                                {
                                                    address.Country = value;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.OL.ToString()))
                                                {
                                                    address.CountryCode = value;
                                                }
                                            }
                                        }
                                        contact.Addresses.Add(address);
                                        break;
                                    }
                                case MultiValueProperty.InstantMessage:
                                    {
                                        string labelText = GetLabelText(label);
                                        // The row value seeds the service entry, and an entry
                                        // whose key matches EntryKey.I's name then overwrites
                                        // Value.
                                        string value = SQLLib.GetString(row, Strings.Get(2421));
                                        Contact.ServiceEntry service = new Contact.ServiceEntry(labelText, value);
                                        service.RowId = rowId;
                                        service.Record.RecordId = string.Format(Strings.Get(2300), 13, contact.RowId, identifier);
                                        string entrySql = string.Format(ContactSql.SelectEntriesByValue, rowId);
                                        DataRowCollection entries = SqlQuery.GetRows(_sqliteAddressBook, entrySql);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = SQLLib.GetString(entry, Strings.Get(2410));
                                                string entryValue = SQLLib.GetString(entry, Strings.Get(2421));
                                                if (StringClass.EqualsStr(key, EntryKey.Z.ToString()))
                                                {
                                                    service.UserName = entryValue;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.I.ToString()))
                                                {
                                                    service.Value = entryValue;
                                                }
                                            }
                                        }
                                        contact.InstantMessages.Add(service);
                                        break;
                                    }
                                case MultiValueProperty.SocialProfile:
                                    {
                                        string labelText = GetLabelText(label);
                                        // Social profiles start with an empty value that is filled
                                        // from the entries; unlike addresses and messages, no
                                        // record id is assigned here.
                                        Contact.ServiceEntry profile = new Contact.ServiceEntry(labelText, string.Empty);
                                        profile.RowId = rowId;
                                        string entrySql = string.Format(ContactSql.SelectEntriesByValue, rowId);
                                        DataRowCollection entries = SqlQuery.GetRows(_sqliteAddressBook, entrySql);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = SQLLib.GetString(entry, Strings.Get(2410));
                                                string entryValue = SQLLib.GetString(entry, Strings.Get(2421));
                                                if (StringClass.EqualsStr(key, EntryKey.Z.ToString()))
                                                {
                                                    profile.UserName = entryValue;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.DL.ToString()))
                                                {
                                                    profile.Value = entryValue;
                                                }
                                                else if (StringClass.EqualsStr(key, EntryKey.I.ToString()))
                                                {
                                                    profile.Service = entryValue;
                                                }
                                            }
                                        }
                                        contact.SocialProfiles.Add(profile);
                                        break;
                                    }
                                default:
                                    // As in ReadLabeledValues, this throw is caught below and only
                                    // logged.
                                    throw new ArgumentException(Strings.Get(2491) + property.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MLB.Log(Strings.Get(2584) + ex.Message, LogType.Error);
                }
            }

            /// <summary>
            /// Tries the first image query and keeps the first non-null value; only when none
            /// exists does it run the second query the same way.
            /// </summary>
            private void ReadImage(Contact contact)
            {
                try
                {
                    string sql = string.Format(ContactSql.SelectImage, contact.RowId);
                    List<object> images = SqlQuery.GetColumnValues(_sqliteCallHistory, sql, Strings.Get(2617));
                    bool found = false;
                    if (images.Count > 0)
                    {
                        for (int i = 0; i < images.Count; i++)
                        {
                            if (!(images[i] is DBNull))
                            {
                                found = true;
                                // The cast assumes a blob column; any other type throws, which is
                                // caught and logged, leaving the image unset.
                                contact.Image = (byte[])images[i];
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        string fullSql = string.Format(ContactSql.SelectFullImage, contact.RowId);
                        List<object> fullImages = SqlQuery.GetColumnValues(_sqliteCallHistory, fullSql, Strings.Get(2617));
                        if (fullImages.Count > 0)
                        {
                            for (int i = 0; i < fullImages.Count; i++)
                            {
                                if (!(fullImages[i] is DBNull))
                                {
                                    contact.Image = (byte[])fullImages[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MLB.Log(Strings.Get(2626) + ex.Message, LogType.Error);
                }
            }

            /// <summary>
            /// Builds a complete contact from a row: scalar fields first, then dates, organization,
            /// multi-value lists, memberships, structured entries and image, and finally marks its
            /// lists as unchanged.
            /// </summary>
            private Contact GetSimpleContact(DataRow row)
            {
                Contact contact = new Contact(_backup);
                contact.StoreId = SQLLib.GetString(row, Strings.Get(2643));

                // Requires the account cache filled in GetContacts; a contact whose store id
                // matches no account keeps its default account name and type.
                ContactAccount account = _accounts.Find(a => a.Id == contact.StoreId);
                if (account != null)
                {
                    contact.AccountName = account.Name;
                    contact.AccountType = account.TypeName;
                }

                // Creation and modification times go through Convert.ToInt64 before conversion, so
                // they are read as whole seconds; a null column gives DateTime.MinValue.
                contact.CreationDate = !(row[Strings.Get(2662)] is DBNull) ? DateTimeHelper.FromAppleTime(Convert.ToInt64(row[Strings.Get(2662)])) : DateTime.MinValue;
                contact.FirstName = SQLLib.GetString(row, Strings.Get(2683));
                contact.LastName = SQLLib.GetString(row, Strings.Get(2692));
                contact.MiddleName = SQLLib.GetString(row, Strings.Get(2707));
                contact.Prefix = SQLLib.GetString(row, Strings.Get(2718));
                contact.RowId = SQLLib.GetInt(row, Strings.Get(1732));
                contact.Suffix = SQLLib.GetString(row, Strings.Get(2735));
                contact.Nickname = SQLLib.GetString(row, Strings.Get(2748));
                contact.ModificationDate = !(row[Strings.Get(2767)] is DBNull) ? DateTimeHelper.FromAppleTime(Convert.ToInt64(row[Strings.Get(2767)])) : DateTime.MinValue;
                contact.FirstNamePhonetic = SQLLib.GetString(row, Strings.Get(2788));
                contact.LastNamePhonetic = SQLLib.GetString(row, Strings.Get(2801));

                string note = SQLLib.GetString(row, Strings.Get(2814));
                if (!string.IsNullOrEmpty(note))
                {
                    contact.Notes.AddText(note);
                }

                string keyword = SQLLib.GetString(row, Strings.Get(2831));
                if (!string.IsNullOrEmpty(keyword))
                {
                    contact.Keywords.AddText(keyword);
                }

                // The birthday is read as fractional seconds, added as a date entry with label
                // code 11 and also stored on the record.
                if (!(row[Strings.Get(1198)] is DBNull))
                {
                    double seconds = Convert.ToDouble(row[Strings.Get(1198)]);
                    DateTime birthday = DateTimeHelper.FromAppleTime(seconds);
                    int birthdayLabel = 11;
                    Contact.DateEntry entry = new Contact.DateEntry(birthdayLabel.ToString(), birthday);
                    contact.Dates.ListAdd(entry);
                    contact.Record.birthday = birthday;
                }

                // Runs after the birthday is added, so other dates follow it in the Dates list.
                ReadDates(contact);

                string organization = SQLLib.GetString(row, Strings.Get(2840));
                string jobTitle = SQLLib.GetString(row, Strings.Get(2847));
                string department = SQLLib.GetString(row, Strings.Get(2860));
                // An organization entry is created only when at least one of the three fields is
                // non-empty, with a localized default label.
                if (!string.IsNullOrEmpty(organization) || !string.IsNullOrEmpty(jobTitle) || !string.IsNullOrEmpty(department))
                {
                    Contact.OrganizationEntry entry = new Contact.OrganizationEntry(L.Get(Strings.Get(743), Strings.Get(734)), organization, string.Empty);
                    entry.Department = department;
                    entry.JobTitle = jobTitle;
                    contact.Organizations.Add(entry);
                }

                ReadLabeledValues(contact, MultiValueProperty.Phone);
                ReadLabeledValues(contact, MultiValueProperty.Email);
                ReadLabeledValues(contact, MultiValueProperty.Url);
                ReadLabeledValues(contact, MultiValueProperty.Extra);
                ReadLabeledValues(contact, MultiValueProperty.RelatedName);
                // Memberships are accepted inside ReadGroupMemberships, which is why they are
                // missing from the AcceptChanges calls below.
                ReadGroupMemberships(contact);
                ReadEntries(contact, MultiValueProperty.Address);
                ReadEntries(contact, MultiValueProperty.InstantMessage);
                ReadEntries(contact, MultiValueProperty.SocialProfile);
                ReadImage(contact);

                // The record id is the contact's row id as text; it is set after the reads, which
                // use RowId directly.
                contact.Record.RecordId = contact.RowId.ToString();
                // Accepting changes after loading makes what came from the database the baseline,
                // so only later edits count as changes.
                contact.Emails.AcceptChanges();
                contact.Phones.AcceptChanges();
                contact.InstantMessages.AcceptChanges();
                contact.Links.AcceptChanges();
                contact.Addresses.AcceptChanges();
                contact.Organizations.AcceptChanges();
                contact.Urls.AcceptChanges();
                contact.Notes.AcceptChanges();
                contact.Keywords.AcceptChanges();
                contact.Dates.AcceptChanges();
                contact.Refresh();
                return contact;
            }
            #endregion
        }

        /// <summary>
        /// Query texts built once when the class is first used; derived queries are a base query
        /// plus a suffix, and several suffixes are shared.
        /// </summary>
        private static class ContactSql
        {
            public static string SelectContacts = Strings.Get(3205);
            /// <summary>
            /// Static initializers run in textual order, so each base query must be declared above
            /// the queries that extend it, or the concatenation would start from null.
            /// </summary>
            public static string SelectLocalContacts = SelectContacts + Strings.Get(4695);
            public static string SelectMailContacts = SelectContacts + Strings.Get(4732);
            private static string SelectAccountsLegacy = Strings.Get(4767);
            /// <summary>
            /// The legacy and current account queries share the same three suffixes for mail, local
            /// and all accounts.
            /// </summary>
            public static string SelectMailAccountsLegacy = SelectAccountsLegacy + Strings.Get(5321);
            public static string SelectLocalAccountsLegacy = SelectAccountsLegacy + Strings.Get(5348);
            public static string SelectAllAccountsLegacy = SelectAccountsLegacy + Strings.Get(5377);
            private static string SelectAccounts = Strings.Get(5430);
            public static string SelectMailAccounts = SelectAccounts + Strings.Get(5321);
            public static string SelectLocalAccounts = SelectAccounts + Strings.Get(5348);
            public static string SelectAllAccounts = SelectAccounts + Strings.Get(5377);
            public static string SelectGroups = Strings.Get(6198);
            /// <summary>
            /// The mail-group query reuses the same suffix as the mail-contact query.
            /// </summary>
            public static string SelectMailGroups = SelectGroups + Strings.Get(4732);
            public static string SelectLocalGroups = SelectGroups + Strings.Get(6660);
            /// <summary>
            /// This and the next queries, as well as SelectEntriesByValue and both image queries,
            /// are string.Format templates filled with an integer row id.
            /// </summary>
            public static string SelectGroupMembers = Strings.Get(6695);
            public static string SelectContactGroups = Strings.Get(6822);
            public static string SelectMultiValues = Strings.Get(6960);
            public static string SelectMultiValueEntries = Strings.Get(7368);
            public static string SelectEntriesByValue = SelectMultiValueEntries + Strings.Get(7608);
            public static string SelectImage = Strings.Get(7657);
            public static string SelectFullImage = Strings.Get(7768);
        }

        /// <summary>
        /// Wraps query execution so callers get either a plain value list or the row collection.
        /// </summary>
        private class SqlQuery
        {
            /// <summary>
            /// Convenience overload for queries without parameters.
            /// </summary>
            public static List<object> GetColumnValues(SqliteDatabase database, string sql, string column)
            {
                return GetColumnValues(database, sql, null, column);
            }

            /// <summary>
            /// Collects one column from every row; no rows gives an empty list, while a missing
            /// table throws ArgumentException with the SQL appended.
            /// </summary>
            public static List<object> GetColumnValues(SqliteDatabase database, string sql, SQLiteParameter[] parameters, string column)
            {
                List<object> values = new List<object>();
                DataTable table;
                // A null parameter array selects the parameterless GetDataTable overload.
                if (parameters != null)
                {
                    table = database.GetDataTable(sql, parameters);
                }
                else
                {
                    table = database.GetDataTable(sql);
                }

                if (table != null)
                {
                    if (table.Rows != null && table.Rows.Count > 0)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            values.Add(row[column]);
                        }
                    }
                    return values;
                }
                throw new ArgumentException(Strings.Get(7877) + sql);
            }

            public static DataRowCollection GetRows(SqliteDatabase database, string sql)
            {
                return GetRows(database, sql, null);
            }

            /// <summary>
            /// Unlike GetColumnValues, a missing table here returns null instead of throwing, which
            /// is why callers test the result for null.
            /// </summary>
            public static DataRowCollection GetRows(SqliteDatabase database, string sql, SQLiteParameter[] parameters)
            {
                DataTable table;
                if (parameters != null)
                {
                    table = database.GetDataTable(sql, parameters);
                }
                else
                {
                    table = database.GetDataTable(sql);
                }

                if (table != null && table.Rows != null)
                {
                    return table.Rows;
                }
                return null;
            }
        }

        /// <summary>
        /// Numeric property codes passed as the multi-value query parameter; several values also
        /// appear as literal codes in record ids.
        /// </summary>
        private enum MultiValueProperty : int
        {
            Phone = 3,
            Email = 4,
            Address = 5,
            Date = 12,
            InstantMessage = 13,
            Extra = 16,
            Url = 22,
            RelatedName = 23,
            SocialProfile = 46,
            None = -1,
        }

        /// <summary>
        /// Selects which query variant the read methods run; any other value leaves the query at
        /// its initial text.
        /// </summary>
        public enum GetiPhoneType : int
        {
            eAlliPhone = 0,
            eLocalContact = 1,
            eInternetMail = 2,
        }

        /// <summary>
        /// Classification produced by GetAccount and its parsers and turned into a localized type
        /// name by GetTypeName.
        /// </summary>
        private enum AccountKind : int
        {
            Local = 0,
            Cloud = 1,
            Social = 2,
            Exchange = 3,
            MailServiceOne = 4,
            MailServiceTwo = 5,
            MailServiceThree = 6,
            Unknown = 7,
        }

        /// <summary>
        /// Matched by member name, via ToString, against the key column of the entries table when
        /// filling address, message and profile fields.
        /// </summary>
        public enum EntryKey : int
        {
            I = 0,
            Z = 1,
            DL = 2,
            LL = 3,
            WL = 4,
            QL = 5,
            BL = 6,
            VL = 7,
            OL = 8,
        }
        #endregion
    }
}
