/*
 * Wraps an inner contacts database opened from the paths in a load task, and turns its rows into
 * the program's Contact, ContactGroup and ContactAccount objects. GetContacts and SelectGroups
 * first fill and cache the account list through SelectAccounts, because ConvertToContact and
 * ConvertToGroup look up each row's account name and type in that cache by store id.
 * SelectAccounts builds each account through ConvertToAccount, which picks an account type from a
 * sync tag, a numeric type and an identifier string parsed according to the device's OS major
 * version, and which draws unique names from a name list that SelectAccounts clears on every call.
 * ConvertToContact fills a contact from row fields and from per-property queries, then marks its
 * lists and itself with AcceptChanges. Most failures are logged and a partial result is returned
 * instead of an exception; Dispose releases the inner database.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Base;
using ZALRELIN.AMDevice;
using ZALRELIN.Common;
using ZALRELIN.Tasks;
using WUL.Localization;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Keeps one inner database open for its whole lifetime; the field it wraps is the
    /// ZALRELIN.Device.Base type of the same short name, so that type is always written fully
    /// qualified here.
    /// </summary>
    internal class ContactDB : IDisposable
    {
        #region 构造和析构

        /// <param name="task">加载联系人数据库任务</param>
        /// <param name="manager">联系人管理类</param>
        public ContactDB(LoadContactDBTask task, ContactManager manager)
        {
            this.manager = manager;
            // The device OS version is kept because CutIdentifierStr switches on its Major part to
            // choose a parser, and it is also handed to the inner database below.
            version = manager.Device.DeviceInfo.OSVersionCode;

            // The list must exist before any call to SelectAccounts, which clears it and then
            // fills it through ConvertToAccount and GetAccountName.
            accountNameList = new List<string>();
            // The inner database is opened from the account, address and address-image paths
            // carried by the task, and stays open until Dispose.
            contactDB = new ZALRELIN.Device.Base.ContactDB(task.AccountDBPath, task.AddressDBPath, task.AddressImageDBPath, version);
        }

        /// <summary>
        /// 析构
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)contactDB).Dispose();
        }
        #endregion


        /// <summary>
        /// 获取联系人
        /// </summary>
        /// <param name="parentTask">任务</param>
        /// <param name="kind">选择类型</param>
        /// <param name="weight">进度</param>
        public List<Contact> GetContacts(AsyncTask parentTask, SelectDataKind kind, double weight)
        {
            // This list is returned even when an exception ends the loop early, so a caller may
            // get only the contacts read before the failure.
            List<Contact> dataList = new List<Contact>();

            try
            {
                //先获取账户
                if (allAccounts == null)
                {
                    // Accounts are always loaded with the DATA kind, whatever kind the caller
                    // asked for, and only once per instance; ConvertToContact calls
                    // allAccounts.Find, so this cache must be filled first. SelectAccounts returns
                    // a list even on failure, so after this line the cache is not null.
                    allAccounts = SelectAccounts(SelectDataKind.DATA);
                }

                int i = 0;
                //联系人数量
                int count = contactDB.GetContactCount(kind);

                //准备联系人人列表
                foreach (DBContactItem row in contactDB.GetContacts(kind))
                {
                    i++;

                    Contact item = ConvertToContact(row);

                    dataList.Add(item);
                    // Each contact adds weight / count to the task's progress, so reading all rows
                    // adds the whole weight; with weight 30 and count 120, each step adds 0.25.
                    // When the count is zero and no rows are returned, the division never runs.
                    parentTask.OnProgressIncrementWeight(weight / count);
                }
            }
            catch (Exception error)
            {
                // The error is logged and the contacts gathered so far are still returned.
                Loger.Write("Get Contacts: ", error);
            }
            return dataList;
        }

        /// <summary>
        /// 选择账户
        /// </summary>
        public List<ContactAccount> SelectAccounts(SelectDataKind kind)
        {
            // Both are reset because each call rebuilds the account list from scratch; names
            // handed out by GetAccountName are unique only within one call.
            accountNameList.Clear();
            otherAccountCount = 0;

            List<ContactAccount> accounts = new List<ContactAccount>();

            try
            {
                foreach (DBContactAccount row in contactDB.GetAccounts(kind))
                {
                    ContactAccount account;
                    try
                    {
                        // A row that fails to convert is logged and skipped, and the remaining
                        // rows are still read.
                        account = ConvertToAccount(row);
                    }
                    catch (Exception rowErr)
                    {
                        Loger.Write(rowErr);
                        continue;
                    }

                    //将Other放到最后
                    if (account.Type == ML.GetText("INF_OtherAccount", "Other Account"))
                    {
                        // Accounts whose type text equals the localized Other text are appended at
                        // the end, and otherAccountCount records how many sit in that tail so
                        // later accounts can be inserted in front of them.
                        accounts.Add(account);
                        otherAccountCount++;
                    }
                    else
                    {
                        // When add becomes true the account is dropped rather than added.
                        bool add = false;

                        //去掉Local和From Store Local重复的，前提是后者不是id<0
                        if (account.Kind == AccountKind.PRIMITIVE
                            && account.ID == 0
                            && account.Name == "Local")
                        {
                            // A Local primitive account with ID 0 is dropped when a Local
                            // primitive account with ID 0 or more is already in the list;
                            // ConvertToAccount gives every type 0 row the name Local and the
                            // PRIMITIVE kind. So if two such rows both have ID 0, the first is
                            // kept and the second is dropped.
                            add = accounts.Find(p => p.Name == "Local" && p.Kind == AccountKind.PRIMITIVE && p.ID >= 0) != null;
                        }

                        if (!add)
                        {
                            // Inserts in front of the Other tail: with [A, Other1] and
                            // otherAccountCount 1, B goes to index 1, giving [A, B, Other1].
                            accounts.Insert(accounts.Count - otherAccountCount, account);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // A failure in the row enumeration itself ends the loop; the accounts built before
                // it are still returned.
                Loger.Write(err);
            }
            return accounts;
        }

        /// <summary>
        /// 查询分组
        /// </summary>
        public List<ContactGroup> SelectGroups(SelectDataKind kind)
        {
            // As in GetContacts, this list is returned even when an exception stops the loop part
            // way.
            List<ContactGroup> groups = new List<ContactGroup>();

            try
            {
                if (allAccounts == null)
                {
                    // ConvertToGroup looks up allAccounts, so the same once-only account load as
                    // in GetContacts must run first.
                    allAccounts = SelectAccounts(SelectDataKind.DATA);
                }

                foreach (DBContactGroupItem row in contactDB.GetGroups(kind))
                {
                    ContactGroup group = ConvertToGroup(row);

                    groups.Add(group);
                }
            }
            catch (Exception err)
            {
                Loger.Write(err);
            }
            return groups;
        }

        #region 行数据转换

        /// <summary>
        /// 将联系人数据库联系人组项行数据转换为通讯录组
        /// </summary>
        /// <param name="row">联系人数据库联系人组项行数据</param>
        /// <returns>通讯录组</returns>
        private ContactGroup ConvertToGroup(DBContactGroupItem row)
        {
            // Copies id, store id and store type straight from the row; the store id is the key
            // used to find the account below.
            ContactGroup item = new ContactGroup(manager, row.Name);

            item.Id = row.Id;
            item.AccountId = row.StoreID;
            item.StoreType = row.storeType;

            //设置账户名字和账户类型
            ContactAccount account = allAccounts.Find(a => a.ID == item.AccountId);
            // When no cached account has the group's store id, AccountName and AccountType are
            // left as the constructor set them.
            if (account != null)
            {
                item.AccountName = account.Name;
                item.AccountType = account.Type;
            }

            //添加分组成员
            item.Record.members = row.members;
            // MemberCount is taken from the same members collection assigned to the record just
            // above.
            item.MemberCount = row.members.Count;

            // Called after every field is set, so the state it records includes all of them.
            item.AcceptChanges();
            return item;
        }

        /// <summary>
        /// 将联系人数据库账户行数据转换为通讯录账户
        /// </summary>
        /// <param name="row">联系人数据库账户行数据</param>
        /// <returns>通讯录账户</returns>
        private ContactAccount ConvertToAccount(DBContactAccount row)
        {
            // Kind starts as ACCOUNT; only type 0 rows change it to PRIMITIVE below.
            ContactAccount item = new ContactAccount();

            item.Kind = AccountKind.ACCOUNT;
            item.ID = row.Id;

            string identity = row.Name;
            string exIdentity = row.exIdentify;
            // uuid is never changed, so every account built here gets an empty UUID at the end.
            string uuid = string.Empty;
            string accountName  = row.AccountName;
            int type = row.Type;
            string syncTag = row.syncTag;

            //Facebook检查
            if (syncTag != null && syncTag.Contains("http") && syncTag.Contains("facebook"))
            {
                // The Facebook check runs before the numeric type and returns at once, so such
                // accounts skip the CanAdd and UUID lines at the end. Names go through
                // GetAccountName, so a second Facebook account in the same call is named
                // Facebook_1.
                item.Type = GetAccountType(AccountType.Facebook);
                item.Name = GetAccountName("Facebook");
                item.CanAdd = false;
                return item;
            }

            switch (type)
            {
                // Type 0 is the device's local account; the fixed name Local is added to the name
                // list directly without a uniqueness check, so a later GetAccountName("Local") in
                // the same call would return Local_1.
                case 0:
                    item.Type = GetAccountType(AccountType.Phone);
                    item.Kind = AccountKind.PRIMITIVE;
                    item.Name = "Local";
                    accountNameList.Add(item.Name);
                    break;
                // Type 1 is Exchange. A non-empty account name is used as it is and not recorded
                // in the name list; otherwise identity "bob" gives bob_Exchange, and a second such
                // account gives bob_Exchange_1.
                case 1:
                    item.Type = GetAccountType(AccountType.Exchange);

                    //有账户名就用，没有就取用户名加类型做个账户名(可能重复)
                    if (!string.IsNullOrEmpty(accountName))
                    {
                        item.Name = accountName;
                    }
                    else
                    {
                        item.Name = GetAccountName(identity + "_Exchange");
                    }
                    break;
                // Every other numeric type is classified from the extended identifier, which also
                // yields an email; the name is the account name if present, else that email, else
                // the localized type text made unique by GetAccountName.
                default:
                    {
                        string email = string.Empty;
                        item.Type = GetAccountType(CutIdentifierStr(exIdentity, out email));

                        if (!string.IsNullOrEmpty(accountName))
                        {
                            item.Name = accountName;
                        }
                        else
                        {
                            item.Name = string.IsNullOrEmpty(email) ? GetAccountName(item.Type) : email;
                        }
                    }
                    break;
            }
            // Only type 0 rows get the Phone type text, so only local accounts are marked as
            // accepting new contacts.
            item.CanAdd = item.Type == GetAccountType(AccountType.Phone) ? true : false;
            item.UUID = uuid;
            return item;
        }


        /// <summary>
        /// Internal categories only; GetAccountType maps each to localized display text, and
        /// ContactAccount.Type stores that text rather than the enum value.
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
        /// 从string中解析类型和email
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="email"></param>
        private AccountType CutIdentifierStr(string identifier, out string email)
        {
            // Major version 5 uses the 5.x parser and 6 or 7 use the 6.x parser; any other major
            // version gives Other with an empty email, so such accounts are named by account name
            // or by unique Other Account text.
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
        /// 6.0字符串的类型分析
        /// </summary>
        private AccountType CutIdentifierStr6x(string identifier, out string email)
        {
            AccountType type = AccountType.Other;

            email = string.Empty;
            // An identifier containing /carddavhome/ is taken as iCloud, and the email stays
            // empty.
            if (identifier.Contains("/carddavhome/"))
            {
                type = AccountType.iCloud;
            }
            else
            {
                // Splits the identifier into path segments on slashes, dropping the empty pieces
                // that doubled or trailing slashes would leave.
                string[] temps = identifier.Split(new String[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                // Only identifiers containing carddav/ are searched for an email; anything else
                // stays Other with an empty email.
                if (identifier.Contains("carddav/"))
                {
                    string email1 = string.Empty;
                    foreach (string temp in temps)
                    {
                        if (temp.Contains("%40"))
                        {
                            int start = temp.IndexOf("%40");
                            int end = temp.LastIndexOf(".");
                            if (start + 3 < end)
                            {
                                email1 = temp.Substring(start + 3, end - start - 3);
                                email = temp.Replace("%40", "@");
                                break;
                            }
                        }

                        if (temp.Contains("%2540"))
                        {
                            int start = temp.IndexOf("%2540");
                            int end = temp.LastIndexOf(".");
                            if (start + 5 < end)
                            {
                                email1 = temp.Substring(start + 5, end - start - 5);
                                email = temp.Replace("%2540", "@");
                                break;
                            }
                        }
                    }

                    // The domain part is matched case-insensitively: gmail gives Google and aol
                    // gives Aol; any other domain keeps Other even when an email was found.
                    if (!string.IsNullOrEmpty(email1))
                    {
                        if (email1.ToLower().Contains("gmail"))
                            type = AccountType.Google;
                        else if (email1.ToLower().Contains("aol"))
                            type = AccountType.Aol;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// 5.0字符串的类型分析
        /// </summary>
        private AccountType CutIdentifierStr5x(string identifier, out string email)
        {
            AccountType type = AccountType.Other;

            // Only http and https identifiers are parsed; anything else falls to the else branch
            // as Other with an empty email.
            if (identifier.StartsWith("http://") || identifier.StartsWith("https://"))
            {
                //截取去掉@后的部分
                int iIndex = identifier.IndexOf("@");
                // Without an @ there is nothing to split, so the type stays Other and the email
                // empty.
                if (iIndex < 0)
                {
                    email = string.Empty;
                    return type;
                }
                // Splits at the first @: the part before it holds the scheme and user name, the
                // part after it the host and path.
                string firstString = identifier.Substring(0, iIndex);
                string leftString = identifier.Substring(iIndex + 1);

                // Keeps only the host, up to the first slash after the @.
                int slashIndex = leftString.IndexOf("/");
                if (slashIndex >= 0)
                {
                    leftString = leftString.Substring(0, slashIndex);
                }

                //检查是不是icloud
                string[] temps = leftString.Split(new Char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                // Host labels are compared case-insensitively, so p01-contacts.icloud.com yields
                // the label icloud and sets iCloud.
                foreach (string temp in temps)
                {
                    if (temp.ToLower() == "icloud")
                    {
                        type = AccountType.iCloud;
                        break;
                    }
                }

                //截取出@后面的部分
                firstString = firstString.Replace("http://", null).Replace("https://", null);

                // Stays empty when no encoded @ is found, which turns off the provider checks
                // below.
                string afterStr = string.Empty;

                if (firstString.Contains("%2540"))
                {
                    afterStr = firstString.Substring(firstString.IndexOf("%2540")).ToLower();
                    email = firstString.Replace("%2540", "@");
                }
                else if (firstString.Contains("%40"))
                {
                    afterStr = firstString.Substring(firstString.IndexOf("%40")).ToLower();
                    email = firstString.Replace("%40", "@");
                }
                else
                {
                    email = string.Empty;
                }

                // An iCloud host wins over the user-name domain; otherwise yahoo is tested first,
                // then aol, then gmail.
                if (!string.IsNullOrEmpty(afterStr) && type != AccountType.iCloud)
                {
                    if (afterStr.Contains("yahoo"))
                    {
                        type = AccountType.Yahoo;
                    }
                    else if (afterStr.Contains("aol"))
                    {
                        type = AccountType.Aol;
                    }
                    else if (afterStr.Contains("gmail"))
                    {
                        type = AccountType.Google;
                    }
                }
            }
            else
            {
                email = string.Empty;
                type = AccountType.Other;
            }

            return type;
        }

        /// <summary>
        /// 转换名字标签类别属性
        /// </summary>
        private void SetNormalProperties(Contact contact, DBContactItem contactItem, PropertyKind kind)
        {
            try
            {
                // Runs one inner-database query per property kind for this contact;
                // ConvertToContact calls this once for each of five kinds.
                foreach (DBContactNormalPropertyItem row in contactDB.GetNormalProperties(contactItem, kind))
                {
                    Contact.NormalProperty item = ConvertToNormalItem(row);

                    switch (kind)
                    {
                        case PropertyKind.PROPERTY_KIND_WEB_URL:
                            ((DataItemList<Contact.NormalProperty, IContactNormalProperty>)contact.Websites).Add(item);
                            break;
                        case PropertyKind.PROPERTY_KIND_EMAIL:
                            ((DataItemList<Contact.NormalProperty, IContactNormalProperty>)contact.Emails).Add(item);
                            break;
                        case PropertyKind.PROPERTY_KIND_PHONE:
                            ((DataItemList<Contact.NormalProperty, IContactNormalProperty>)contact.PhoneNumbers).Add(item);
                            break;
                        // Non-empty ringtone values are appended to whatever RingTone already
                        // holds, each followed by a slash, so values a and b add a/b/.
                        case PropertyKind.PROPERTY_KIND_RINGTONE:
                            if (!string.IsNullOrEmpty(row.Value))
                            {
                                contact.RingTone = contact.RingTone + row.Value + "/";
                            }
                            break;
                        case PropertyKind.PROPERTY_KIND_RELATEDNAME:
                            ((DataItemList<Contact.NormalProperty, IContactNormalProperty>)contact.RelatedNames).Add(item);
                            break;
                        default:
                            // Any kind not listed throws on the first returned row; the catch
                            // below logs it, so for such a kind nothing is added.
                            throw new ArgumentException(kind.ToString() + ":SetNormalProperties"); //异常提示属性类型
                    }
                }
            }
            catch (Exception err)
            {
                // Items added before a failure stay on the contact; the kind is logged to show
                // which query failed.
                Loger.WriteLine("SetNormalProperties:--" + kind.ToString(), LogLevel.ERROR);
                Loger.Write(err);
            }
        }

        /// <summary>
        /// 将通用属性数据库行数据转换为通讯录通用属性
        /// </summary>
        /// <param name="row">通用属性数据库行数据</param>
        /// <returns>通讯录通用属性</returns>
        private Contact.NormalProperty ConvertToNormalItem(DBContactNormalPropertyItem row)
        {
            // Copies the row's UID, label name and value into a new property.
            Contact.NormalProperty item = new Contact.NormalProperty(row.UID, row.Name, row.Value);

            return item;
        }

        /// <summary>
        /// 设置生日和关联日期
        /// </summary>
        private void SetContactDates(Contact contact, DBContactItem row)
        {
            try
            {
                foreach (DBContactDatePropertyItem dateRow in contactDB.GetDateProperties(row, PropertyKind.PROPERTY_KIND_DATE))
                {
                    // A zero value is treated as no date and skipped, as the birthday is in
                    // ConvertToContact.
                    if (dateRow.Value != 0)
                    {
                        Contact.DateProperty item = new Contact.DateProperty(dateRow.Name,
                            DateTimeUtils.DateTimeFrom2001(dateRow.Value, DateTimeKind.Utc));
                        // The row's key is kept on the record so the date can be matched back to
                        // its database row.
                        item.Record.Key = dateRow.Key;
                        ((DataItemList<Contact.DateProperty, IContactDateProperty>)contact.Dates).Add(item);
                    }
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("SetContactDates", LogLevel.ERROR);
                Loger.Write(err);
            }
        }

        /// <summary>
        /// 组属性
        /// </summary>
        private void GetGroupsBymemId(Contact contact, DBContactItem row)
        {
            // This loop has no catch, so an error here leaves ConvertToContact and ends the loop
            // in GetContacts, which logs it and returns the contacts read so far.
            foreach (DBContactGroupPropertyItem groupRow in contactDB.GetGroupProperties(row))
            {
                Contact.GroupProperty item = new Contact.GroupProperty(contact);
                item.GroupId = groupRow.Id;
                ((DataItemList<Contact.GroupProperty, IContactGroupProperty>)contact.Groups).Add(item);
                // Called after the item is added to the contact's group list.
                item.AcceptChanges();
            }
        }

        /// <summary>
        /// 设置地址
        /// </summary>
        private void SetAddresses(Contact contact, DBContactItem row)
        {
            try
            {
                // Each address row becomes one address property with every part copied field by
                // field.
                foreach (DBContactAddressPropertyItem addrRow in contactDB.GetAddressProperties(row, PropertyKind.PROPERTY_KIND_ADDRESS))
                {
                    Contact.AddressProperty item = new Contact.AddressProperty(addrRow.Name);
                    item.Country = addrRow.Country;
                    item.Province = addrRow.Province;
                    item.City = addrRow.City;
                    item.SubLocality = addrRow.SubLocality;
                    item.Street = addrRow.Street;
                    item.Address = addrRow.Address;
                    item.PostalCode = addrRow.PostalCode;
                    item.POBox = addrRow.POBox;
                    item.ExtendedData = addrRow.ExtendedData;
                    item.CountryCode = addrRow.CountryCode;

                    ((DataItemList<Contact.AddressProperty, IAddressProperty>)contact.Addresses).Add(item);
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("SelectAddresses:", LogLevel.ERROR);
                Loger.Write(err);
            }
        }

        /// <summary>
        /// 设置IM属性
        /// </summary>
        private void SetIMProperties(Contact contact, DBContactItem row, PropertyKind kind)
        {
            try
            {
                foreach (DBContactIMPropertyItem imRow in contactDB.GetIMProperties(row, kind))
                {
                    Contact.IMAddressProperty item = new Contact.IMAddressProperty(imRow.Name, imRow.Value);
                    // Only the social profile and IM address kinds are handled; rows of any other
                    // kind are read but not added.
                    switch (kind)
                    {
                        case PropertyKind.PorpertyKindSocialProfile:
                            contact.SocialProfiles.ListAdd(item);
                            item.AcceptChanges();
                            break;
                        case PropertyKind.PROPERTY_KIND_ADDRESS_IM:
                            contact.IMAddresses.ListAdd(item);
                            item.AcceptChanges();
                            break;
                    }
                }
            }
            catch (Exception err)
            {
                Loger.WriteLine("Select IM Addresss:", LogLevel.ERROR);
                Loger.Write(err);
            }
        }

        /// <summary>
        /// 将联系人数据库联系人项行数据转换为通讯录联系人
        /// </summary>
        /// <param name="row">联系人数据库联系人项行数据</param>
        /// <returns>通讯录联系人</returns>
        private Contact ConvertToContact(DBContactItem row)
        {
            // Builds the contact from the row's own fields first, then runs the per-property
            // queries, and accepts changes last.
            Contact item = new Contact(manager);

            item.Id = row.Id;
            item.AccountId = row.storeId;
            item.StoreType = row.storeType;

            //设置账户名字和账户类型
            ContactAccount account = allAccounts.Find(i => i.ID == item.AccountId);
            // allAccounts must already be filled (GetContacts ensures it); a store id with no
            // matching account leaves name and type unset.
            if (account != null)
            {
                item.AccountName = account.Name;
                item.AccountType = account.Type;
            }

            // Create and modify times use the same 2001-based UTC conversion as the birthday and
            // other dates.
            item.CreateTime = DateTimeUtils.DateTimeFrom2001(row.createTime, DateTimeKind.Utc);
            item.FamilyName = row.Last;
            item.FamilyPronunciation = row.LastPro;
            item.GivenName = row.First;
            item.GivenPronunciation = row.FirstPro;
            item.MiddleName = row.Middle;
            item.MiddlePronunciation = row.MiddlePro;
            item.ModifiedTime = DateTimeUtils.DateTimeFrom2001(row.modifyTime, DateTimeKind.Utc);
            item.Prefix = row.Prefix;
            item.Suffix = row.Suffix;
            item.MaidenName = row.Maiden;

            //昵称
            string nicknames = row.Nickname;
            if (!string.IsNullOrEmpty(nicknames))
            {
                // The nickname column holds one string, added as a single entry.
                item.NickNames.Add(nicknames);
            }

            //备注
            string notes = row.note;
            if (!string.IsNullOrEmpty(notes))
            {
                item.Notes.Add(notes);
            }

            //生日
            double birthday = row.Birthday;
            // Zero means no birthday. When present, the birthday is stored on the record and also
            // added to Dates, labelled with the birthday property kind's number as text.
            if (birthday != 0)
            {
                try
                {
                    DateTime tempbirthday = DateTimeUtils.DateTimeFrom2001(birthday, DateTimeKind.Utc);
                    item.Record.birthday = tempbirthday;
                    Contact.DateProperty tempdate = new Contact.DateProperty(((int)PropertyKind.PROPERTY_KIND_BIRTHDAY).ToString(), tempbirthday);
                    item.Dates.ListAdd(tempdate);
                }
                catch (Exception exp)
                {
                    // A conversion failure is logged and the contact is still returned, without a
                    // birthday.
                    Loger.WriteLine(String.Format("{0} to Birthday failed: ", birthday), exp);
                }
            }

            //设置联系人日期
            SetContactDates(item, row);

            //工作
            string orgName = row.org;
            string departName = row.depart;
            string jobTitle = row.JobTitle;

            // An organization is added when any one of company, department or job title is set,
            // labelled with the localized Work text.
            if (!string.IsNullOrEmpty(orgName) || !string.IsNullOrEmpty(departName) || !string.IsNullOrEmpty(jobTitle))
            {
                Contact.OrganizationProperty org = new Contact.OrganizationProperty(ML.GetText("INF_Work", "Work"), orgName, string.Empty);
                org.Title = jobTitle;
                org.Department = departName;
                ((DataItemList<Contact.OrganizationProperty, IOrganizationProperty>)item.Organizations).Add(org);
            }

            //号码
            SetNormalProperties(item, row, PropertyKind.PROPERTY_KIND_PHONE);
            //Email
            SetNormalProperties(item, row, PropertyKind.PROPERTY_KIND_EMAIL);
            //网站
            SetNormalProperties(item, row, PropertyKind.PROPERTY_KIND_WEB_URL);
            //铃声
            SetNormalProperties(item, row, PropertyKind.PROPERTY_KIND_RINGTONE);
            //关联名字
            SetNormalProperties(item, row, PropertyKind.PROPERTY_KIND_RELATEDNAME);
            //组关系
            GetGroupsBymemId(item, row);

            //地址
            SetAddresses(item, row);
            //IM地址
            SetIMProperties(item, row, PropertyKind.PROPERTY_KIND_ADDRESS_IM);
            //社交档案
            SetIMProperties(item, row, PropertyKind.PorpertyKindSocialProfile);

            //图片
            item.PictureData = row.PictureData;
            // The record key is the contact id as text.
            item.Record.Key = item.Id.ToString();
            //list再改变状态
            item.Emails.AcceptChanges();
            // Every list is accepted only after all the helpers above have filled it; Sips is
            // never filled in this class but is accepted too, and the contact itself is accepted
            // last.
            item.PhoneNumbers.AcceptChanges();
            item.IMAddresses.AcceptChanges();
            item.Sips.AcceptChanges();
            item.Addresses.AcceptChanges();
            item.Organizations.AcceptChanges();
            item.Websites.AcceptChanges();
            item.NickNames.AcceptChanges();
            item.Notes.AcceptChanges();
            item.Dates.AcceptChanges();
            item.RelatedNames.AcceptChanges();
            item.SocialProfiles.AcceptChanges();
            //父类
            item.AcceptChanges();
            return item;
        }

        /// <summary>
        /// 通过AccountType得到相应的账户名称
        /// </summary>
        private string GetAccountType(AccountType type)
        {
            // Maps each category to localized display text with an English fallback; Other and the
            // default both give the Other Account text that SelectAccounts compares against to
            // move accounts to the end.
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
        /// 获得不重复的账户名
        /// </summary>
        private string GetAccountName(string str)
        {
            // When the name is taken, suffixes _1, _2 and so on are tried in turn: if Facebook and
            // Facebook_1 are both listed, Facebook_2 is added and returned. The loop always ends
            // because the list is finite.
            if (accountNameList.Contains(str))
            {
                int i = 1;
                while (true)
                {
                    string newName = str + "_" + i;

                    if (!accountNameList.Contains(newName))
                    {
                        accountNameList.Add(newName);
                        return newName;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            else
            {
                accountNameList.Add(str);
                return str;
            }
        }
        #endregion

        /// <summary>
        /// Held through the interface; Dispose casts it to IDisposable to release it.
        /// </summary>
        private ZALRELIN.Device.Base.IContactDB contactDB;
        private ContactManager manager;

        /// <summary>
        /// 设备上保存的所有账户
        /// </summary>
        private List<ContactAccount> allAccounts;
        /// <summary>
        /// Names already handed out during the current SelectAccounts call, used by GetAccountName
        /// to add numeric suffixes.
        /// </summary>
        private List<String> accountNameList;
        /// <summary>
        /// Number of Other accounts at the end of the list SelectAccounts is building, used to find
        /// where new accounts are inserted.
        /// </summary>
        private int otherAccountCount;

        /// <summary>
        /// Device OS version read in the constructor; its Major part picks the identifier parser.
        /// </summary>
        private Version version;
    }
}
