/*
 * Keeps an ordered registry of field descriptors (JMB). Each descriptor has a numeric id, a text
 * key, a display name, a bit set of kinds it applies to and a flag set. The constructor seeds the
 * built-in entries, and the same id can appear once for each kind it serves. Lookups search the
 * list in insertion order, by id with an exact kinds match or by key with a bitwise kinds and
 * flags overlap. The JU overloads that take a text key or a label add a new fixed entry when the
 * key is unknown, so the list can grow at run time.
 */
using System;
using System.Collections.Generic;

namespace A
{
    internal class MMB : List<VRP>, BRP
    {
        public MMB()
        {
            // Entries are looked up in this order, so for a key shared by several kinds the first
            // one added here is the one a key search returns.
            Z(1, GEB.I(674), RCR.I(GEB.I(683), GEB.I(674)), PRP.email_entry);
            Z(3, GEB.I(700), RCR.I(GEB.I(713), GEB.I(700)), PRP.email_entry);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.email_entry);
            Z(6, GEB.I(760), RCR.I(GEB.I(777), GEB.I(760)), PRP.email_entry);
            Z(5, GEB.I(800), RCR.I(GEB.I(817), GEB.I(800)), PRP.email_entry);
            Z(7, GEB.I(840), RCR.I(GEB.I(859), GEB.I(840)), PRP.email_entry);
            Z(8, GEB.I(884), RCR.I(GEB.I(895), GEB.I(884)), PRP.email_entry);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.email_entry);
            Z(4, GEB.I(944), RCR.I(GEB.I(953), GEB.I(944)), PRP.email_entry);
            Z(12, GEB.I(970), RCR.I(GEB.I(983), GEB.I(970)), PRP.email_entry, ORP.fixed_);
            Z(14, GEB.I(1004), RCR.I(GEB.I(1015), GEB.I(1004)), PRP.email_entry, ORP.fixed_);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.email_entry, ORP.fixed_);
            Z(1, GEB.I(674), RCR.I(GEB.I(683), GEB.I(674)), PRP.pc_login);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.pc_login);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.pc_login);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.pc_login, ORP.fixed_);
            Z(1, GEB.I(674), RCR.I(GEB.I(683), GEB.I(674)), PRP.ipod_addrbook);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.ipod_addrbook);
            Z(9, GEB.I(1100), RCR.I(GEB.I(1119), GEB.I(1100)), PRP.ipod_addrbook);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.ipod_addrbook);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.ipod_addrbook, ORP.fixed_);
            Z(10, GEB.I(1144), RCR.I(GEB.I(1167), GEB.I(1144)), PRP.set_email_invite_flag);
            Z(11, GEB.I(1198), RCR.I(GEB.I(1215), GEB.I(1198)), PRP.set_email_invite_flag);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.set_email_invite_flag);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.set_email_invite_flag, ORP.fixed_);
            Z(1, GEB.I(674), RCR.I(GEB.I(683), GEB.I(674)), PRP.group_entry);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.group_entry);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.group_entry);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.group_entry, ORP.fixed_);
            Z(1, GEB.I(674), RCR.I(GEB.I(683), GEB.I(674)), PRP.post_field);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.post_field);
            Z(0, GEB.I(914), RCR.I(GEB.I(925), GEB.I(914)), PRP.post_field);
            Z(13, GEB.I(1034), RCR.I(GEB.I(1063), GEB.I(1034)), PRP.post_field);
            Z(25, GEB.I(1240), RCR.I(GEB.I(1245), GEB.I(1240)), PRP.post_field);
            Z(15, GEB.I(1258), RCR.I(GEB.I(1265), GEB.I(1258)), PRP.post_field);
            Z(16, GEB.I(1280), RCR.I(GEB.I(1287), GEB.I(1302)), PRP.post_field);
            Z(17, GEB.I(1329), RCR.I(GEB.I(1340), GEB.I(1359)), PRP.post_field);
            Z(18, GEB.I(1390), RCR.I(GEB.I(1397), GEB.I(1390)), PRP.post_field);
            Z(19, GEB.I(1412), RCR.I(GEB.I(1425), GEB.I(1412)), PRP.post_field);
            Z(20, GEB.I(1446), RCR.I(GEB.I(1451), GEB.I(1446)), PRP.post_field);
            Z(22, GEB.I(1464), RCR.I(GEB.I(1487), GEB.I(1464)), PRP.post_field);
            Z(23, GEB.I(1516), RCR.I(GEB.I(1553), GEB.I(1516)), PRP.post_field);
            Z(21, GEB.I(1578), RCR.I(GEB.I(1589), GEB.I(1578)), PRP.post_field);
            Z(24, GEB.I(1608), RCR.I(GEB.I(1627), GEB.I(1608)), PRP.post_field);
            Z(2, GEB.I(734), RCR.I(GEB.I(743), GEB.I(734)), PRP.address_field);
        }

        /// <summary>
        /// Appends without any duplicate check, so adding the same id and kinds twice leaves two
        /// entries, and id lookups return the earlier one.
        /// </summary>
        public JMB Z(int id, string key, string displayName, PRP kinds, ORP flags)
        {
            JMB item = new JMB(id, key, displayName, kinds, flags);
            this.Add(item);
            return item;
        }

        VRP BRP.Z(int id, string key, string displayName, PRP kinds, ORP flags)
        {
            JMB item = Z(id, key, displayName, kinds, flags);
            return item;
        }

        /// <summary>
        /// Entries added without explicit flags get ORP.normal, which key searches using ORP.fixed_
        /// match only if the two flag values share a bit.
        /// </summary>
        public JMB Z(int id, string key, string displayName, PRP kinds)
        {
            return Z(id, key, displayName, kinds, ORP.normal);
        }

        /// <summary>
        /// Returns the first entry whose kinds and flags each share at least one bit with the
        /// arguments and whose key equals the given key, ignoring case. Returns null when nothing
        /// matches.
        /// </summary>
        public VRP UQ(string key, PRP kinds, ORP flags)
        {
            foreach (VRP item in this)
            {
                if ((item.LS & kinds) != 0)
                {
                    if ((item.YP & flags) != 0)
                    {
                        if (string.Compare(key, item.DS, true) == 0)
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        public VRP JU(string key)
        {
            return JU(key, (PRP)65535);
        }

        /// <summary>
        /// Only a non-empty, non-numeric key is resolved. It is searched across all kinds (mask
        /// 65535) among fixed entries, and when missing it is added with id 0, because the failed
        /// TryParse leaves n at 0. The key also serves as the display name. For example, "Nickname"
        /// creates (0, "Nickname", "Nickname", 65535, fixed_) once, and later calls find it. "42"
        /// or an empty key returns null, and kinds does not affect the search.
        /// </summary>
        public VRP JU(string key, PRP kinds)
        {
            int n = 0;
            if (!string.IsNullOrEmpty(key) && !Int32.TryParse(key, out n))
            {
                VRP vrp = UQ(key, (PRP)65535, ORP.fixed_);
                if (vrp == null)
                {
                    vrp = Z(n, key, key, (PRP)65535, ORP.fixed_);
                }
                return vrp;
            }
            return null;
        }

        /// <summary>
        /// Works like the string overload but takes the key from the entry's label. A new entry
        /// always gets id 0.
        /// </summary>
        public VRP JU(RJB.PJB entry, PRP kinds)
        {
            int n = 0;
            if (!string.IsNullOrEmpty(entry.label))
            {
                VRP vrp = UQ(entry.label, (PRP)65535, ORP.fixed_);
                if (vrp == null)
                {
                    vrp = Z(n, entry.label, entry.label, (PRP)65535, ORP.fixed_);
                }
                return vrp;
            }
            return null;
        }

        /// <summary>
        /// The kinds value must equal the entry's kinds exactly, not just overlap. For example, id
        /// 1 registered for PRP.email_entry is found by UQ(1, PRP.email_entry) but not by UQ(1,
        /// PRP.email_entry | PRP.pc_login).
        /// </summary>
        public VRP UQ(int id, PRP kinds)
        {
            foreach (VRP item in this)
            {
                if (item.NL != id || item.LS != kinds)
                {
                    continue;
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// A numeric key such as "3" becomes an id lookup with exact kinds. Any other key is
        /// searched among fixed entries across all kinds, and the kinds argument is not used.
        /// </summary>
        public VRP UQ(string key, PRP kinds)
        {
            int n;
            if (int.TryParse(key, out n))
            {
                return this.UQ(n, kinds);
            }
            else
            {
                return this.UQ(key, (PRP)65535, ORP.fixed_);
            }
        }

        /// <summary>
        /// Uses the same exact id and kinds match as UQ(int, PRP) but returns the display name.
        /// Returns an empty string rather than null when nothing matches.
        /// </summary>
        public string JU(int id, PRP kinds)
        {
            foreach (VRP item in this)
            {
                if (item.NL != id) continue;
                if (item.LS != kinds) continue;
                return item.IB;
            }
            return string.Empty;
        }

        /// <summary>
        /// Collects, in list order, every entry whose kinds share at least one bit with the
        /// argument, so a combined mask returns the entries of all the kinds it contains.
        /// </summary>
        public VRP[] CP(PRP kinds)
        {
            List<VRP> list = new List<VRP>();
            VRP item;
            foreach (VRP candidate in this)
            {
                item = candidate;
                if (0 == (item.LS & kinds)) continue;
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Indexes the list directly, so an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        VRP BRP.get_DR(int index)
        {
            return this[index];
        }

    }

    /// <summary>
    /// Holds one descriptor whose values are fixed at construction and exposed only through
    /// getters. ToString returns the display name, so list controls show that text.
    /// </summary>
    internal class JMB : VRP
    {
        int id;
        string displayName;
        string key;
        PRP kinds;
        ORP flags;

        public JMB(int id, string key, string displayName, PRP kinds, ORP flags)
        {
            this.id = id;
            this.key = key;
            this.displayName = displayName;
            this.kinds = kinds;
            this.flags = flags;
        }

        public override string ToString()
        {
            return displayName;
        }

        public int NL
        {
            get { return id; }
        }

        public string IB
        {
            get { return displayName; }
        }

        public string DS
        {
            get { return key; }
        }

        public PRP LS
        {
            get { return kinds; }
        }

        public ORP YP
        {
            get { return flags; }
        }

    }
}
