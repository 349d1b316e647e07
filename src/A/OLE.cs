using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace A
{
    internal partial class OLE : A.ITK
    {
        /// <summary>
        /// Device whose collections KQ, EH and YT receive the results, and whose PS.VC supplies the
        /// file paths.
        /// </summary>
        private CKE device;

        /// <summary>
        /// Query variant for stores, groups and contacts; JLE.I also empties the device collections
        /// before reading.
        /// </summary>
        private JLE mode;

        /// <summary>
        /// Reads in a fixed order: stores first, then groups, then contacts. The stores have to be
        /// in place first, because groups and contacts look up their store by id while they are
        /// created. The method returns true whenever no exception escapes; failed queries inside
        /// the reader are logged and give shorter lists instead.
        /// </summary>
        protected override bool I(object state)
        {
            // 初始化数据库
            using (AddressBookReader reader = new AddressBookReader(this, this.device))
            {
                // Only in mode JLE.I are the existing contacts, groups and stores cleared, so the
                // other modes add to what the device already holds.
                if (this.mode == JLE.I)
                {
                    this.device.KQ.ListClear();
                    this.device.EH.ListClear();
                    this.device.YT.Clear();
                }
                List<ALE> contacts = null;
                List<BLE> groups = null;
                // Stores are read with the same mode as the groups and contacts that follow.
                List<CLE> stores = reader.ReadStores(this.mode);
                base.ZF();
                foreach (CLE store in stores)
                {
                    this.device.YT.Add(store);
                }
                this.device.YT.NHB(ZGK.KB);
                base.ZF();
                // ReadGroups and ReadContacts load their own store list for lookups when the
                // reader has none yet, so these calls do not depend on the list returned here.
                groups = reader.ReadGroups(this.mode);
                base.ZF();
                foreach (BLE group in groups)
                {
                    this.device.EH.ListAdd(group);
                    group.AU();
                }
                base.ZF();
                contacts = reader.ReadContacts(this.mode);
                base.ZF();
                foreach (ALE contact in contacts)
                {
                    this.device.KQ.ListAdd(contact);
                    contact.AU();
                }
            }
            // Runs after the using block has disposed the reader, so every database handle is
            // closed before these final calls.
            this.device.EH.NHB(ZGK.KB);
            this.device.KQ.NHB(ZGK.KB);
            base.ZE(true);
            return true;
        }

        /// <summary>
        /// Only this path and ImagesPath are checked for existence when an AddressBookReader is
        /// created.
        /// </summary>
        private string AddressBookPath
        {
            get
            {
                return device.PS.VC.OHB;
            }
        }

        private string ImagesPath
        {
            get
            {
                return device.PS.VC.PHB;
            }
        }

        private string AuxiliaryPath
        {
            get
            {
                return device.PS.VC.QHB;
            }
        }

        #region Members

        public OLE(CKE device)
        {
            this.device = device;
        }

        #endregion

        #region Types

        private partial class AddressBookReader : IDisposable
        {
            /// <summary>
            /// Main handle on the address book file, used for stores, groups, contacts and their
            /// values.
            /// </summary>
            private ZKK addressBook;

            /// <summary>
            /// Separate handle on the images file, used only by ReadImage.
            /// </summary>
            private ZKK imagesDb;

            /// <summary>
            /// Second handle on the same address book file, used only by CreateStore to look up
            /// account names.
            /// </summary>
            private ZKK lookupDb;

            private CKE device;

            /// <summary>
            /// Store list used to attach account names and sources to groups and contacts; it stays
            /// null until ReadContacts or ReadGroups first needs it.
            /// </summary>
            private List<CLE> stores;

            private OLE owner;

            /// <summary>
            /// Store names handed out so far, so MakeUniqueName can add a numeric suffix to
            /// repeats.
            /// </summary>
            private List<string> usedNames;

            /// <summary>
            /// Its Major value picks the parser that ParseSource uses for a store's source text.
            /// </summary>
            private Version version;

            private int reserved;

            /// <summary>
            /// Throws ArgumentException when either the address book file or the images file is
            /// missing, before any handle is opened. Both address book handles open the same path.
            /// </summary>
            public AddressBookReader(A.OLE owner, CKE device)
            {
                if (!File.Exists(owner.AddressBookPath) || !File.Exists(owner.ImagesPath))
                {
                    throw new ArgumentException(DTE.I(3136));
                }
                this.addressBook = new ZKK(owner.AddressBookPath);
                this.lookupDb = new ZKK(owner.AddressBookPath);
                this.imagesDb = new ZKK(owner.ImagesPath);
                this.device = device;
                this.owner = owner;
                this.usedNames = new List<string>();
                this.version = device.PS.VC;
            }

            /// <summary>
            /// Falls back to Release when the reader was never disposed; Dispose suppresses this
            /// call afterwards.
            /// </summary>
            ~AddressBookReader()
            {
                this.Release(false);
            }

            public void Dispose()
            {
                this.Release(true);
                System.GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Each handle is closed and set to null, so a second call does nothing. The disposing
            /// flag does not change the steps taken.
            /// </summary>
            public void Release(bool disposing)
            {
                if (this.addressBook != null)
                {
                    this.addressBook.I();
                    this.addressBook = null;
                }
                if (this.imagesDb != null)
                {
                    this.imagesDb.I();
                    this.imagesDb = null;
                }
                if (this.lookupDb != null)
                {
                    this.lookupDb.I();
                    this.lookupDb = null;
                }
            }

            /// <summary>
            /// Any mode other than the three JLE values keeps the Persons query. An exception is
            /// logged and ends the loop, and the contacts built up to that point are still
            /// returned.
            /// </summary>
            public List<ALE> ReadContacts(A.OLE.JLE mode)
            {
                string query = A.OLE.Queries.Persons;
                switch (mode)
                {
                    case JLE.I:
                        query = A.OLE.Queries.Persons;
                        break;
                    case JLE.Z:
                        query = A.OLE.Queries.PersonsSecondMode;
                        break;
                    case JLE.AB:
                        query = A.OLE.Queries.PersonsThirdMode;
                        break;
                    default:
                        break;
                }
                List<ALE> list = new List<ALE>();
                try
                {
                    if (this.stores == null)
                    {
                        // Stores for lookups are always loaded with JLE.I and false, whatever mode
                        // the contacts are read with.
                        this.stores = this.I(A.OLE.JLE.I, false);
                    }
                    DataRowCollection dataRowCollection = A.OLE.SqlHelper.QueryRows(this.addressBook, query);
                    int num = 0;
                    if (dataRowCollection != null)
                    {
                        foreach (DataRow row in dataRowCollection)
                        {
                            num++;
                            ALE contact = this.CreateContact(row);
                            list.Add(contact);
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(ex.Message, UPK.Error);
                }
                return list;
            }

            /// <summary>
            /// Passes true as the second argument; the lazy loads in ReadContacts and ReadGroups
            /// pass JLE.I and false instead.
            /// </summary>
            public List<CLE> ReadStores(A.OLE.JLE mode)
            {
                return this.I(mode, true);
            }

            /// <summary>
            /// Unlike ReadContacts, an unknown mode leaves the query empty. As there, an exception
            /// is logged and the groups built so far are returned.
            /// </summary>
            public List<BLE> ReadGroups(A.OLE.JLE mode)
            {
                string query = string.Empty;
                switch (mode)
                {
                    case JLE.I:
                        query = A.OLE.Queries.Groups;
                        break;
                    case JLE.Z:
                        query = A.OLE.Queries.GroupsSecondMode;
                        break;
                    case JLE.AB:
                        query = A.OLE.Queries.GroupsThirdMode;
                        break;
                    default:
                        break;
                }
                List<BLE> list = new List<BLE>();
                try
                {
                    if (this.stores == null)
                    {
                        this.stores = this.I(A.OLE.JLE.I, false);
                    }
                    DataRowCollection dataRowCollection = A.OLE.SqlHelper.QueryRows(this.addressBook, query);
                    int num = 0;
                    if (dataRowCollection != null)
                    {
                        foreach (DataRow row in dataRowCollection)
                        {
                            num++;
                            BLE group = this.CreateGroup(row);
                            list.Add(group);
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(ex.Message, UPK.Error);
                }
                return list;
            }

            /// <summary>
            /// Builds one group from a row, then runs a second query that lists its members by the
            /// group id in TB. Each member id is turned into an int string, and SI records how many
            /// there are.
            /// </summary>
            private BLE CreateGroup(DataRow row)
            {
                string name = UKK.I(row, DTE.I(1723));
                BLE group = new BLE(this.device, name);

                // BT.Z is a fixed prefix followed by the group id, so it stays stable for that
                // group.
                group.TB = UKK.I(row, DTE.I(1732));
                ((QLE)group.BT).Z = DTE.I(1737) + group.TB.ToString();
                group.NHB = UKK.I(row, DTE.I(1750));
                // A group whose store id matches no store keeps its default MG and NG.
                var store = this.stores.Find(x => x.NHB == group.NHB);
                if (store != null)
                {
                    group.MG = store.BE;
                    group.NG = store.UI;
                }
                string cmd = string.Format(A.OLE.Queries.GroupMembers, group.TB);
                List<object> groupMemberAddressList = A.OLE.SqlHelper.QueryColumn(this.addressBook, cmd, DTE.I(1732));
                // ToIdString can throw for values that do not fit in an int; the exception reaches
                // ReadGroups, which logs it.
                group.BT.members = groupMemberAddressList.ConvertAll(new Converter<object, string>(OLE.AddressBookReader.ToIdString));
                group.SI = groupMemberAddressList.Count;

                group.AU();
                return group;
            }

            /// <summary>
            /// Turns a store row into a CLE. When withAccountName is true, the account name is
            /// looked up by account id on lookupDb, using a bound parameter instead of text pasted
            /// into the query. A failed lookup is ignored and leaves the name empty. The store's
            /// name BE is then chosen from the flags column, the kind column and the parsed source
            /// text.
            /// </summary>
            private CLE CreateStore(DataRow row, bool withAccountName)
            {
                CLE store = new CLE();
                store.NHB = UKK.I(row, DTE.I(1732));
                store.VI = DAI.qn;
                string name = UKK.I(row, DTE.I(1723));
                string sourceText = UKK.I(row, DTE.I(1765));
                string accountId = string.Empty;
                string accountName = string.Empty;
                if (withAccountName)
                {
                    accountId = UKK.I(row, DTE.I(1786));
                    if (!string.IsNullOrEmpty(accountId))
                    {
                        try
                        {
                            ZKK lookup = this.lookupDb;
                            string cmd = DTE.I(1821);
                            SQLiteParameter[] sqLiteParameters = new SQLiteParameter[1]
                            {
                            new SQLiteParameter(DTE.I(1981), (object)accountId)
                            };
                            accountName = Convert.ToString(lookup.I(cmd, sqLiteParameters));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                int kind = UKK.I(row, DTE.I(1992));

                // Only a row whose flags hold both markers takes this early return. It gets source
                // KLE.AB, WI false, and a name made unique from a fixed base; the NHB fallback at
                // the end is skipped.
                if (!(row[DTE.I(2001)] is DBNull))
                {
                    string flags = row[DTE.I(2001)].ToString();
                    if (flags.Contains(DTE.I(2016)))
                    {
                        if (flags.Contains(DTE.I(2025)))
                        {

                            store.BE = MakeUniqueName(DTE.I(2042));
                            store.UI = GetSourceName(KLE.AB);
                            store.WI = false;
                            return store;
                        }
                    }
                }
                switch (kind)
                {
                    // Kind 0 gets a fixed name that goes into usedNames without a uniqueness
                    // check. A later MakeUniqueName call with that same name therefore gets a
                    // suffix.
                    case 0:
                        store.UI = GetSourceName(KLE.I);
                        store.VI = DAI.DI;
                        store.BE = DTE.I(615);
                        usedNames.Add(store.BE);
                        break;
                    // Kind 1 prefers the looked-up account name; without one, it makes the row's
                    // name plus a fixed suffix unique.
                    case 1:
                        store.UI = GetSourceName(KLE.BB);
                        if (!string.IsNullOrEmpty(accountName))
                        {
                            store.BE = accountName;
                            break;
                        }
                        store.BE = MakeUniqueName(name + DTE.I(2059));
                        break;
                    default:
                        {
                            string label = string.Empty;
                            store.UI = GetSourceName(ParseSource(sourceText, out label));
                            // Prefers the account name, then the label from parsing, then the
                            // source name made unique. For example, with no account name and an
                            // empty label, a second store whose source is KLE.EB gets that source
                            // name plus the separator and 1.
                            store.BE = (string.IsNullOrEmpty(accountName) ? (string.IsNullOrEmpty(label) ? MakeUniqueName(store.UI) : label) : accountName);
                            break;
                        }
                }
                // WI is true only for stores whose source name equals the KLE.I one, which
                // includes every kind 0 store.
                store.WI = store.UI == GetSourceName(KLE.I);
                // A store with no id of its own uses its account id, which is empty when
                // withAccountName was false.
                if (string.IsNullOrEmpty(store.NHB)) store.NHB = accountId;
                return store;
            }

            /// <summary>
            /// Major version 5 uses the V5 parser, and versions 6 and 7 use the V6 parser. Any
            /// other version gives KLE.FB and an empty label.
            /// </summary>
            private KLE ParseSource(string text, out string label)
            {
                KLE result = KLE.FB;
                switch (this.version.Major)
                {
                    case 5:
                        result = ParseSourceV5(text, out label);
                        break;
                    case 6:
                    case 7:
                        result = this.ParseSourceV6(text, out label);
                        break;
                    default:
                        label = string.Empty;
                        result = KLE.FB;
                        break;
                }
                return result;
            }

            /// <summary>
            /// A text containing the first marker is KLE.Z straight away, with an empty label.
            /// Otherwise the text is split into parts, and the host is only looked for when the
            /// text contains a second marker.
            /// </summary>
            private KLE ParseSourceV6(string text, out string label)
            {
                KLE result = KLE.FB;
                label = string.Empty;
                if (text.Contains(DTE.I(2078)))
                {
                    result = KLE.Z;
                }
                else
                {
                    string[] parts = text.Split(new string[1]
                    {
                    DTE.I(2105)
                    }, StringSplitOptions.RemoveEmptyEntries);
                    if (text.Contains(DTE.I(2108)))
                    {
                        string host = string.Empty;
                        // Takes the first part in which either marker is followed by at least one
                        // character before the last end marker. For example, with the marker at
                        // index 4 and the end marker at 12, the host is Substring(7, 5), the five
                        // characters between them. The label is that part with the marker
                        // replaced.
                        foreach (string part in parts)
                        {
                            if (part.Contains(DTE.I(2125)))
                            {
                                int start = part.IndexOf(DTE.I(2125));
                                int end = part.LastIndexOf(DTE.I(2132));
                                // The strict less-than check keeps the host from being empty and
                                // keeps Substring from getting a negative length.
                                if (start + 3 < end)
                                {
                                    host = part.Substring(start + 3, end - start - 3);
                                    label = part.Replace(DTE.I(2125), DTE.I(2135));
                                    break;
                                }
                            }
                            if (part.Contains(DTE.I(2138)))
                            {
                                int start2 = part.IndexOf(DTE.I(2138));
                                int end2 = part.LastIndexOf(DTE.I(2132));
                                if (start2 + 5 < end2)
                                {
                                    host = part.Substring(start2 + 5, end2 - start2 - 5);
                                    label = part.Replace(DTE.I(2138), DTE.I(2135));
                                    break;
                                }
                            }
                        }
                        // Only two host matches are checked, and the check ignores case; any other
                        // host leaves KLE.FB.
                        if (!string.IsNullOrEmpty(host))
                        {
                            if (host.ToLower().Contains(DTE.I(2149)))
                            {
                                result = KLE.CB;
                            }
                            else if (host.ToLower().Contains(DTE.I(2160)))
                            {
                                result = KLE.EB;
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Accepts only text that starts with one of two prefixes and contains the separator.
            /// The account is everything before the first separator, and the rest is everything
            /// after it, cut off at the first slash marker. Any other text gives KLE.FB and an
            /// empty label.
            /// </summary>
            private KLE ParseSourceV5(string text, out string label)
            {
                KLE result = KLE.FB;
                if ((text.StartsWith(DTE.I(2167)) || text.StartsWith(DTE.I(2182))) && text.Contains(DTE.I(2135)))
                {
                    int separator = text.IndexOf(DTE.I(2135));
                    string account = text.Substring(0, separator);
                    string rest = text.Substring(separator + 1);
                    int slash = rest.IndexOf(DTE.I(2105));
                    if (slash >= 0) rest = rest.Substring(0, slash);
                    string[] parts = rest.Split(new char[1]
                    {
                    '.'
                    }, StringSplitOptions.RemoveEmptyEntries);
                    // A dot-separated part equal to the marker, ignoring case, makes the result
                    // KLE.Z; the host checks below then cannot change it.
                    foreach (string part in parts)
                    {
                        if (part.ToLower().Equals(DTE.I(2199)))
                        {
                            result = KLE.Z;
                            break;
                        }
                    }
                    account = account.Replace(DTE.I(2167), string.Empty);
                    account = account.Replace(DTE.I(2182), string.Empty);
                    string host = string.Empty;
                    // Replace strips the prefixes everywhere in the account, not only at its
                    // start. The host is the lowercased text from the marker to the end, marker
                    // included.
                    if (account.Contains(DTE.I(2138)))
                    {
                        host = account.Substring(account.IndexOf(DTE.I(2138))).ToLower();
                        label = account.Replace(DTE.I(2138), DTE.I(2135));
                    }
                    else if (account.Contains(DTE.I(2125)))
                    {
                        host = account.Substring(account.IndexOf(DTE.I(2125))).ToLower();
                        label = account.Replace(DTE.I(2125), DTE.I(2135));
                    }
                    else
                    {
                        label = string.Empty;
                    }
                    // The checks run in order, DB first, then EB, then CB. A host matching more
                    // than one marker takes the first.
                    if (!string.IsNullOrEmpty(host) && result != KLE.Z)
                    {
                        if (host.Contains(DTE.I(2212)))
                        {
                            result = KLE.DB;
                        }
                        else if (host.Contains(DTE.I(2160)))
                        {
                            result = KLE.EB;
                        }
                        else if (host.Contains(DTE.I(2149)))
                        {
                            result = KLE.CB;
                        }
                    }
                    return result;
                }
                label = string.Empty;
                return KLE.FB;
            }

            /// <summary>
            /// Labels wrapped in the two markers have every marker occurrence removed, and are then
            /// mapped through FME.Z. A nonzero result, or the one special text, gives the number as
            /// a string; any other wrapped text is kept as written and passed to device.ZT.NHB.
            /// </summary>
            private string ResolveLabel(string label)
            {
                string text = string.Empty;
                if (label.StartsWith(DTE.I(2223)) && label.EndsWith(DTE.I(2232)))
                {
                    string text2 = label.Replace(DTE.I(2223), string.Empty);
                    text2 = text2.Replace(DTE.I(2232), string.Empty);
                    DME labelKind = FME.Z(text2);
                    if ((int)labelKind != 0 || text2 == DTE.I(914))
                    {
                        text = ((int)labelKind).ToString();
                    }
                    else
                    {
                        text = text2;
                        this.device.ZT.NHB(text);
                    }
                }
                else
                {
                    // An empty label becomes a formatted default. Both that default and any
                    // unwrapped label are passed to device.ZT.NHB.
                    if (string.IsNullOrEmpty(label))
                    {
                        text = string.Format(DTE.I(925), DTE.I(914));
                    }
                    else
                    {
                        text = label;
                    }
                    this.device.ZT.NHB(text);
                }
                return text;
            }

            /// <summary>
            /// Reads every value of one kind for the contact, passing the contact id and the kind's
            /// number as query parameters. The number put in each entry's BT.Z equals the LLE value
            /// of its kind, followed by the contact id and the row's index.
            /// </summary>
            private void ReadMultiValues(ALE contact, LLE kind)
            {
                try
                {
                    List<SQLiteParameter> list = new List<SQLiteParameter>();
                    list.Add(new SQLiteParameter(DTE.I(2241), contact.TB));
                    list.Add(new SQLiteParameter(DTE.I(2260), (int)kind));
                    DataRowCollection dataRowCollection = A.OLE.SqlHelper.QueryRows(this.addressBook, A.OLE.Queries.MultiValues, list.ToArray());
                    if (dataRowCollection != null)
                    {
                        foreach (DataRow row in dataRowCollection)
                        {
                            ALE.JKE entry = this.CreateEntry(row);
                            int index = UKK.I(row, DTE.I(2279));
                            switch (kind)
                            {
                                case LLE.Url:
                                    entry.BT.Z = string.Format(DTE.I(2300), 22, contact.TB, index);
                                    contact.KH.Add(entry);
                                    break;
                                case LLE.Email:
                                    entry.BT.Z = string.Format(DTE.I(2300), 4, contact.TB, index);
                                    contact.FH.Add(entry);
                                    break;
                                case LLE.Phone:
                                    entry.BT.Z = string.Format(DTE.I(2300), 3, contact.TB, index);
                                    contact.GH.Add(entry);
                                    break;
                                case LLE.RelatedName:
                                    entry.BT.Z = string.Format(DTE.I(2300), 23, contact.TB, index);
                                    // RelatedName entries go into contact.NHB, the same collection
                                    // that ReadStructuredValues fills with social profiles.
                                    contact.NHB.Add(entry);
                                    break;
                                // Other values are not kept as entries. Each non-empty WH is
                                // appended to contact.WG with a separator after it, so WG ends
                                // with a trailing separator.
                                case LLE.Other:
                                    if (!string.IsNullOrEmpty(entry.WH))
                                    {
                                        contact.WG = contact.WG + entry.WH + DTE.I(2105);
                                    }
                                    break;
                                default:
                                    // An unsupported kind throws here, and the catch below logs it
                                    // along with the kind, so nothing reaches CreateContact.
                                    throw new ArgumentException(kind.ToString() + DTE.I(2323));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(DTE.I(2364) + ex.Message + DTE.I(2405) + kind.ToString(), UPK.Error);
                }
            }

            /// <summary>
            /// Builds one entry from its label and value columns, with the label resolved and TB
            /// set to the row's id.
            /// </summary>
            private ALE.JKE CreateEntry(DataRow row)
            {
                string label = UKK.I(row, DTE.I(2410));
                string value = UKK.I(row, DTE.I(2421));
                string resolvedLabel = this.ResolveLabel(label);
                return new ALE.JKE(resolvedLabel, value)
                {
                    TB = UKK.I(row, DTE.I(2432))
                };
            }

            /// <summary>
            /// The parameter 12 equals LLE.Date. Rows whose value is null are skipped, and each
            /// value is a double converted by YNK.CB. BT.Z uses its own format with only the
            /// contact id and index, without a kind code.
            /// </summary>
            private void ReadDates(ALE contact)
            {
                try
                {
                    List<SQLiteParameter> list = new List<SQLiteParameter>();
                    list.Add(new SQLiteParameter(DTE.I(2241), contact.TB));
                    list.Add(new SQLiteParameter(DTE.I(2260), (int)12));
                    DataRowCollection dataRowCollection = A.OLE.SqlHelper.QueryRows(this.addressBook, A.OLE.Queries.MultiValues, list.ToArray());
                    if (dataRowCollection != null)
                    {
                        foreach (DataRow row in dataRowCollection)
                        {
                            if (!(row[DTE.I(2421)] is DBNull))
                            {
                                double num = Convert.ToDouble(row[DTE.I(2421)]);
                                DateTime dateTime = YNK.CB(num);
                                string label = UKK.I(row, DTE.I(2410));
                                int index = UKK.I(row, DTE.I(2279));
                                string resolvedLabel = this.ResolveLabel(label);
                                ALE.PKE date = new ALE.PKE(resolvedLabel, dateTime);
                                date.BT.Z = string.Format(DTE.I(2439), contact.TB, index);
                                contact.NH.Add(date);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(ex.Message + DTE.I(2460), UPK.Error);
                }
            }

            /// <summary>
            /// Has no try/catch, so a failed query here propagates through CreateContact to
            /// ReadContacts and ends the contact loop. AcceptChanges runs even when no rows are
            /// found.
            /// </summary>
            private void ReadMemberships(ALE contact)
            {
                string cmd = string.Format(OLE.Queries.Memberships, contact.TB);
                DataRowCollection dataRowCollection = OLE.SqlHelper.QueryRows(this.addressBook, cmd);
                if (dataRowCollection != null)
                {
                    foreach (DataRow row in dataRowCollection)
                    {
                        int groupId = UKK.I(row, DTE.I(1732));
                        ALE.LKE item = new ALE.LKE(contact)
                        {
                            VH = groupId
                        };
                        contact.EH.Add(item);
                    }
                }
                contact.EH.AcceptChanges();
            }

            /// <summary>
            /// Each row of the kind needs one more query by its id for its sub-entries. Keys are
            /// compared to the names of ILE members, and keys that match none are ignored.
            /// </summary>
            private void ReadStructuredValues(ALE contact, OLE.LLE kind)
            {
                try
                {
                    List<SQLiteParameter> list = new List<SQLiteParameter>();
                    list.Add(new SQLiteParameter(DTE.I(2241), contact.TB));
                    list.Add(new SQLiteParameter(DTE.I(2260), (int)kind));
                    DataRowCollection dataRowCollection = OLE.SqlHelper.QueryRows(this.addressBook, OLE.Queries.MultiValues, list.ToArray());
                    if (dataRowCollection != null)
                    {
                        foreach (DataRow row in dataRowCollection)
                        {
                            string label = UKK.I(row, DTE.I(2410));
                            int id = UKK.I(row, DTE.I(2432));
                            int index = UKK.I(row, DTE.I(2279));
                            switch (kind)
                            {
                                case LLE.Address:
                                    {
                                        string resolvedLabel = this.ResolveLabel(label);
                                        ALE.NKE address = new ALE.NKE(resolvedLabel);
                                        address.TB = id;
                                        ((QLE)address.BT).Z = string.Format(DTE.I(2300), 5, contact.TB, index);
                                        string cmd = string.Format(OLE.Queries.MultiValueEntries, id);
                                        DataRowCollection entries = OLE.SqlHelper.QueryRows(this.addressBook, cmd);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = UKK.I(entry, DTE.I(2410));
                                                string value = UKK.I(entry, DTE.I(2421));
                                                // Each ILE name goes to one address field: FB to DI,
                                                // BB to AI, CB to EI, DB to FI, EB to CI and GB to
                                                // HI.
                                                if (key == ILE.FB.ToString())
                                                {
                                                    address.DI = value;
                                                }
                                                else if (key == ILE.BB.ToString())
                                                {
                                                    address.AI = value;
                                                }
                                                else if (key == ILE.CB.ToString())
                                                {
                                                    address.EI = value;
                                                }
                                                else if (key == ILE.DB.ToString())
                                                {
                                                    address.FI = value;
                                                }
                                                else if (key == ILE.EB.ToString())
                                                {
                                                    address.CI = value;
                                                }
                                                else if (key == ILE.GB.ToString())
                                                {
                                                    address.HI = value;
                                                }
                                            }
                                        }
                                        contact.IH.Add(address);
                                        break;
                                    }
                                case LLE.InstantMessage:
                                    {
                                        string resolvedLabel = this.ResolveLabel(label);
                                        string value = UKK.I(row, DTE.I(2421));
                                        ALE.MKE message = new ALE.MKE(resolvedLabel, value);
                                        message.TB = id;
                                        message.BT.Z = string.Format(DTE.I(2300), 13, contact.TB, index);
                                        string cmd = string.Format(OLE.Queries.MultiValueEntries, id);
                                        DataRowCollection entries = OLE.SqlHelper.QueryRows(this.addressBook, cmd);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = UKK.I(entry, DTE.I(2410));
                                                string entryValue = UKK.I(entry, DTE.I(2421));
                                                if (key == ILE.Z.ToString())
                                                {
                                                    message.YH = entryValue;
                                                }
                                                else if (key == ILE.I.ToString())
                                                {
                                                    message.WH = entryValue;
                                                }
                                            }
                                        }
                                        contact.HH.Add(message);
                                        break;
                                    }
                                case LLE.SocialProfile:
                                    {
                                        string resolvedLabel = this.ResolveLabel(label);
                                        ALE.MKE profile = new ALE.MKE(resolvedLabel, string.Empty);
                                        profile.TB = id;
                                        string cmd = string.Format(OLE.Queries.MultiValueEntries, id);
                                        DataRowCollection entries = OLE.SqlHelper.QueryRows(this.addressBook, cmd);
                                        if (entries != null)
                                        {
                                            foreach (DataRow entry in entries)
                                            {
                                                string key = UKK.I(entry, DTE.I(2410));
                                                string entryValue = UKK.I(entry, DTE.I(2421));
                                                if (key == ILE.Z.ToString())
                                                {
                                                    profile.YH = entryValue;
                                                }
                                                else if (key == ILE.AB.ToString())
                                                {
                                                    profile.WH = entryValue;
                                                }
                                                else if (key == ILE.I.ToString())
                                                {
                                                    profile.BE = entryValue;
                                                }
                                            }
                                        }
                                        contact.NHB.Add(profile);
                                        break;
                                    }
                                default:
                                    // Thrown for any kind other than these three; it is caught
                                    // below and logged.
                                    throw new ArgumentException(DTE.I(2491) + kind.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(DTE.I(2584) + ex.Message, UPK.Error);
                }
            }

            /// <summary>
            /// Takes the first non-null value from the main image query as VG. The fallback query
            /// runs only when none is found, and if it finds none either, VG is left as it was.
            /// </summary>
            private void ReadImage(ALE contact)
            {
                try
                {
                    string cmd = string.Format(OLE.Queries.Image, contact.TB);
                    List<object> list = OLE.SqlHelper.QueryColumn(this.imagesDb, cmd, DTE.I(2617));
                    bool flag = false;
                    if (list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (!(list[i] is DBNull))
                            {
                                flag = true;
                                contact.VG = Convert.ToInt32(list[i]);
                                break;
                            }
                        }
                    }
                    if (!flag)
                    {
                        string cmd2 = string.Format(OLE.Queries.ImageFallback, contact.TB);
                        List<object> list2 = OLE.SqlHelper.QueryColumn(this.imagesDb, cmd2, DTE.I(2617));
                        if (list2.Count > 0)
                        {
                            for (int j = 0; j < list2.Count; j++)
                            {
                                if (!(list2[j] is DBNull))
                                {
                                    contact.VG = Convert.ToInt32(list2[j]);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    VPK.I(DTE.I(2626) + ex.Message, UPK.Error);
                }
            }

            /// <summary>
            /// Builds one contact from its row and then fills it through the reader's other
            /// methods, passing the contact id in TB. TB is read from the row before any of those
            /// calls use it.
            /// </summary>
            private ALE CreateContact(DataRow row)
            {
                ALE contact = new ALE(this.device);
                contact.OHB = UKK.I(row, DTE.I(2643));

                // A contact whose store id matches no store keeps its default MG and NG.
                var store = this.stores.Find(x => x.NHB == contact.OHB);
                if (store != null)
                {
                    contact.MG = store.BE;
                    contact.NG = store.UI;
                }

                // Null timestamps become DateTime.MinValue; the others are Int64 values converted
                // by YNK.CB.
                contact.XG = (!(row[DTE.I(2662)] is DBNull) ? YNK.CB(Convert.ToInt64(row[DTE.I(2662)])) : DateTime.MinValue);

                contact.RG = UKK.I(row, DTE.I(2683));
                contact.BH = UKK.I(row, DTE.I(2692));
                contact.OG = UKK.I(row, DTE.I(2707));
                contact.AH = UKK.I(row, DTE.I(2718));
                contact.TB = UKK.I(row, DTE.I(1732));
                contact.QG = UKK.I(row, DTE.I(2735));
                contact.CH = UKK.I(row, DTE.I(2748));
                contact.SB = (!(row[DTE.I(2767)] is DBNull) ? YNK.CB(Convert.ToInt64(row[DTE.I(2767)])) : DateTime.MinValue);
                contact.YG = UKK.I(row, DTE.I(2788));
                contact.ZG = UKK.I(row, DTE.I(2801));
                string text = UKK.I(row, DTE.I(2814));
                if (!string.IsNullOrEmpty(text))
                {
                    contact.LH.I(text);
                }
                string text2 = UKK.I(row, DTE.I(2831));
                if (!string.IsNullOrEmpty(text2))
                {
                    contact.MH.I(text2);
                }

                // A birthday is added under label 11 and also copied to BT.birthday. ReadDates
                // then appends the other dates after it.
                if (!(row[DTE.I(1198)] is DBNull))
                {
                    double val = Convert.ToDouble(row[DTE.I(1198)]);
                    DateTime time = YNK.CB(val);
                    int num = 11;
                    contact.NH.ListAdd(new ALE.PKE(num.ToString(), time));
                    contact.BT.birthday = time;
                }
                this.ReadDates(contact);

                string kind = UKK.I(row, DTE.I(2840));
                string am = UKK.I(row, DTE.I(2847));
                string an = UKK.I(row, DTE.I(2860));
                // One OKE is added when any of the three columns has text; it is skipped only when
                // all three are empty.
                if (!string.IsNullOrEmpty(kind) || !string.IsNullOrEmpty(am) || !string.IsNullOrEmpty(an))
                {
                    ALE.OKE oKE = new ALE.OKE(string.Format(DTE.I(743), DTE.I(734)), kind, string.Empty);
                    oKE.MI = an;
                    oKE.JI = am;
                    contact.JH.Add(oKE);
                }

                this.ReadMultiValues(contact, LLE.Phone);

                this.ReadMultiValues(contact, LLE.Email);

                this.ReadMultiValues(contact, LLE.Url);

                this.ReadMultiValues(contact, LLE.Other);

                this.ReadMultiValues(contact, LLE.RelatedName);

                ReadMemberships(contact);

                ReadStructuredValues(contact, LLE.Address);

                ReadStructuredValues(contact, LLE.InstantMessage);

                ReadStructuredValues(contact, LLE.SocialProfile);

                // BT.Z is set after the reads, as the contact id in plain text.
                ReadImage(contact);

                ((QLE)contact.BT).Z = contact.TB.ToString();

                //  重置修改状态
                contact.FH.AcceptChanges();
                // Resets the change state of each collection the reads filled, so newly loaded
                // values are not counted as edits; EH already had this done in ReadMemberships.
                contact.GH.AcceptChanges();
                contact.HH.AcceptChanges();
                contact.OH.AcceptChanges();
                contact.IH.AcceptChanges();
                contact.JH.AcceptChanges();
                contact.KH.AcceptChanges();
                contact.LH.AcceptChanges();
                contact.MH.AcceptChanges();
                contact.NH.AcceptChanges();
                contact.AU();
                return contact;
            }

            /// <summary>
            /// Every KLE value gets its own formatted name, and FB falls to the default case.
            /// CreateStore compares against the KLE.I name to set WI.
            /// </summary>
            private string GetSourceName(KLE kind)
            {
                switch (kind)
                {
                    case KLE.EB:
                        return string.Format(DTE.I(2877), DTE.I(2906));
                    case KLE.BB:
                        return string.Format(DTE.I(2913), DTE.I(2952));
                    case KLE.CB:
                        return string.Format(DTE.I(2969), DTE.I(3002));
                    case KLE.Z:
                        return string.Format(DTE.I(3013), DTE.I(3048));
                    default:
                        return string.Format(DTE.I(1663), DTE.I(1696));
                    case KLE.I:
                        return string.Format(DTE.I(626), DTE.I(659));
                    case KLE.DB:
                        return string.Format(DTE.I(3061), DTE.I(1329));
                    case KLE.AB:
                        return string.Format(DTE.I(3094), DTE.I(2042));
                }
            }

            /// <summary>
            /// Returns the name itself when unused, otherwise the first free suffix starting at 1.
            /// For example, if X and X plus the separator and 1 are both taken, the result is X
            /// plus the separator and 2. Every result is recorded.
            /// </summary>
            private string MakeUniqueName(string name)
            {
                if (!this.usedNames.Contains(name))
                {
                    this.usedNames.Add(name);
                    return name;
                }
                int num = 1;
                while (true)
                {
                    string text = name + DTE.I(3133) + num.ToString();
                    if (!this.usedNames.Contains(text))
                    {
                        this.usedNames.Add(text);
                        return text;
                    }
                    num++;
                }
            }

            /// <summary>
            /// Boxed integer values come out as decimal text, for example a boxed long 42 becomes
            /// 42. Values outside the int range throw OverflowException.
            /// </summary>
            private static string ToIdString(object value)
            {
                return Convert.ToInt32(value).ToString();
            }
        }

        private class SqlHelper
        {
            /// <summary>
            /// Same as the parameterised overload, with no parameters.
            /// </summary>
            public static List<object> QueryColumn(ZKK database, string query, string column)
            {
                return A.OLE.SqlHelper.QueryColumn(database, query, null, column);
            }

            /// <summary>
            /// A null table throws ArgumentException with the query text appended. A table with no
            /// rows gives an empty list, and a missing column throws from the DataRow indexer.
            /// </summary>
            public static List<object> QueryColumn(ZKK database, string query, SQLiteParameter[] parameters, string column)
            {
                List<object> list = new List<object>();
                DataTable dataTable;
                if (parameters != null)
                {
                    dataTable = database.I(query, parameters);
                }
                else
                {
                    dataTable = database.I(query);
                }
                if (dataTable != null)
                {
                    if (dataTable.Rows != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in dataTable.Rows)
                            {
                                list.Add(row[column]);
                            }
                        }
                    }
                    return list;
                }
                throw new ArgumentException(DTE.I(7877) + query);
            }

            /// <summary>
            /// Same as the parameterised overload, with no parameters.
            /// </summary>
            public static DataRowCollection QueryRows(ZKK database, string query)
            {
                return A.OLE.SqlHelper.QueryRows(database, query, null);
            }

            /// <summary>
            /// Returns null instead of throwing when no table comes back, which is why every caller
            /// checks for null.
            /// </summary>
            public static DataRowCollection QueryRows(ZKK database, string query, SQLiteParameter[] parameters)
            {
                DataTable dataTable;
                if (parameters != null)
                {
                    dataTable = database.I(query, parameters);
                }
                else
                {
                    dataTable = database.I(query);
                }
                if (dataTable != null)
                {
                    if (dataTable.Rows != null)
                    {
                        return dataTable.Rows;
                    }
                }
                return null;
            }
        }

        #endregion

        #region FIELD

        public enum JLE
        {
            I,
            Z,
            AB
        }

        /// <summary>
        /// Source category from parsing; FB is the fallback when nothing matches.
        /// </summary>
        private enum KLE
        {
            I,
            Z,
            AB,
            BB,
            CB,
            DB,
            EB,
            FB
        }

        /// <summary>
        /// Sub-entry keys are matched against the names of these members, not their numbers.
        /// </summary>
        public enum ILE
        {
            I,
            Z,
            AB,
            BB,
            CB,
            DB,
            EB,
            FB,
            GB
        }

        /// <summary>
        /// Each number is passed as the kind parameter of the MultiValues query; Phone, Email,
        /// Address, InstantMessage, Url and RelatedName also give the code used in BT.Z.
        /// </summary>
        private enum LLE
        {
            Phone = 3,
            Email = 4,
            Address = 5,
            Date = 12,
            InstantMessage = 13,
            Other = 16,
            Url = 22,
            RelatedName = 23,
            SocialProfile = 46,
            None = -1
        }

        /// <summary>
        /// Static fields are set in the order they are written, so each base query has to come
        /// before the fields that add to it. If one were moved below them, the base would still be
        /// null when added, and only the suffix would remain.
        /// </summary>
        private static class Queries
        {
            public static string Persons = DTE.I(3205);

            /// <summary>
            /// The second and third person variants add a suffix to Persons; GroupsThirdMode reuses
            /// the third one.
            /// </summary>
            public static string PersonsSecondMode = Persons + DTE.I(4695);

            public static string PersonsThirdMode = Persons + DTE.I(4732);

            private static string StoreSelect = DTE.I(4767);

            /// <summary>
            /// Stores and sources share the same three suffixes over different base selects.
            /// </summary>
            public static string StoresFirst = StoreSelect + DTE.I(5321);

            public static string StoresSecond = StoreSelect + DTE.I(5348);

            public static string StoresThird = StoreSelect + DTE.I(5377);

            private static string SourceSelect = DTE.I(5430);

            public static string SourcesFirst = SourceSelect + DTE.I(5321);

            public static string SourcesSecond = SourceSelect + DTE.I(5348);

            public static string SourcesThird = SourceSelect + DTE.I(5377);

            public static string Groups = DTE.I(6198);

            public static string GroupsThirdMode = Groups + DTE.I(4732);

            public static string GroupsSecondMode = Groups + DTE.I(6660);

            /// <summary>
            /// Used as a format with the group id as argument, as Memberships, MultiValueEntries,
            /// Image and ImageFallback are with their ids. MultiValues instead takes bound
            /// parameters.
            /// </summary>
            public static string GroupMembers = DTE.I(6695);

            public static string Memberships = DTE.I(6822);

            public static string MultiValues = DTE.I(6960);

            public static string EntrySelect = DTE.I(7368);

            public static string MultiValueEntries = EntrySelect + DTE.I(7608);

            /// <summary>
            /// Image and ImageFallback run against the images handle, not the address book.
            /// </summary>
            public static string Image = DTE.I(7657);

            public static string ImageFallback = DTE.I(7768);
        }

        #endregion
    }
}
