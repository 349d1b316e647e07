/*
 * Keeps an ordered list of labels that starts with a built-in set and grows when unknown text keys
 * are looked up. Lookups go through the list in order and return the first match. FindByKey,
 * GetByKind and the GetOrAdd methods compare kinds by bit overlap, while FindById and
 * GetDisplayName need the kind to be equal. Labels added on demand always get id 0, kind 65535 and
 * flavor 2, so the text lookups always search with those values.
 */
using System.Collections;
using System.Collections.Generic;

namespace A
{
    internal class LabelCollection : List<IZH>, HZH, ICollection, IEnumerable
	{
        public LabelCollection()
		{
			// The same id and key pair is added again under several kinds, so a lookup by id must
			// also give a kind to tell the entries apart.
			AddLabel(1, DTE.I(674), BJN.I(DTE.I(683), DTE.I(674)), (KZH)2, (JZH)1);
			AddLabel(3, DTE.I(700), BJN.I(DTE.I(713), DTE.I(700)), (KZH)2, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)2, (JZH)1);
			AddLabel(6, DTE.I(760), BJN.I(DTE.I(777), DTE.I(760)), (KZH)2, (JZH)1);
			AddLabel(5, DTE.I(800), BJN.I(DTE.I(817), DTE.I(800)), (KZH)2, (JZH)1);
			AddLabel(7, DTE.I(840), BJN.I(DTE.I(859), DTE.I(840)), (KZH)2, (JZH)1);
			AddLabel(8, DTE.I(884), BJN.I(DTE.I(895), DTE.I(884)), (KZH)2, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)2, (JZH)1);
			AddLabel(4, DTE.I(944), BJN.I(DTE.I(953), DTE.I(944)), (KZH)2, (JZH)1);
			AddLabel(12, DTE.I(970), BJN.I(DTE.I(983), DTE.I(970)), (KZH)2, (JZH)2);
			AddLabel(14, DTE.I(1004), BJN.I(DTE.I(1015), DTE.I(1004)), (KZH)2, (JZH)2);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)2, (JZH)2);
			AddLabel(1, DTE.I(674), BJN.I(DTE.I(683), DTE.I(674)), (KZH)4, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)4, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)4, (JZH)1);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)4, (JZH)2);
			AddLabel(1, DTE.I(674), BJN.I(DTE.I(683), DTE.I(674)), (KZH)256, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)256, (JZH)1);
			AddLabel(9, DTE.I(1100), BJN.I(DTE.I(1119), DTE.I(1100)), (KZH)256, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)256, (JZH)1);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)256, (JZH)2);
			AddLabel(10, DTE.I(1144), BJN.I(DTE.I(1167), DTE.I(1144)), (KZH)1024, (JZH)1);
			AddLabel(11, DTE.I(1198), BJN.I(DTE.I(1215), DTE.I(1198)), (KZH)1024, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)1024, (JZH)1);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)1024, (JZH)2);
			AddLabel(1, DTE.I(674), BJN.I(DTE.I(683), DTE.I(674)), (KZH)32, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)32, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)32, (JZH)1);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)32, (JZH)2);
			AddLabel(1, DTE.I(674), BJN.I(DTE.I(683), DTE.I(674)), (KZH)8, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)8, (JZH)1);
			AddLabel(0, DTE.I(914), BJN.I(DTE.I(925), DTE.I(914)), (KZH)8, (JZH)1);
			AddLabel(13, DTE.I(1034), BJN.I(DTE.I(1063), DTE.I(1034)), (KZH)8, (JZH)1);
			AddLabel(25, DTE.I(1240), BJN.I(DTE.I(1245), DTE.I(1240)), (KZH)8, (JZH)1);
			AddLabel(15, DTE.I(1258), BJN.I(DTE.I(1265), DTE.I(1258)), (KZH)8, (JZH)1);
			// Here and on the next line, the display name is built from a different DTE index than
			// the key.
			AddLabel(16, DTE.I(1280), BJN.I(DTE.I(1287), DTE.I(1302)), (KZH)8, (JZH)1);
			AddLabel(17, DTE.I(1329), BJN.I(DTE.I(1340), DTE.I(1359)), (KZH)8, (JZH)1);
			AddLabel(18, DTE.I(1390), BJN.I(DTE.I(1397), DTE.I(1390)), (KZH)8, (JZH)1);
			AddLabel(19, DTE.I(1412), BJN.I(DTE.I(1425), DTE.I(1412)), (KZH)8, (JZH)1);
			AddLabel(20, DTE.I(1446), BJN.I(DTE.I(1451), DTE.I(1446)), (KZH)8, (JZH)1);
			AddLabel(22, DTE.I(1464), BJN.I(DTE.I(1487), DTE.I(1464)), (KZH)8, (JZH)1);
			AddLabel(23, DTE.I(1516), BJN.I(DTE.I(1553), DTE.I(1516)), (KZH)8, (JZH)1);
			AddLabel(21, DTE.I(1578), BJN.I(DTE.I(1589), DTE.I(1578)), (KZH)8, (JZH)1);
			AddLabel(24, DTE.I(1608), BJN.I(DTE.I(1627), DTE.I(1608)), (KZH)8, (JZH)1);
			AddLabel(2, DTE.I(734), BJN.I(DTE.I(743), DTE.I(734)), (KZH)64, (JZH)1);
		}

        /// <summary>
        /// Appends to the list without checking for duplicates.
        /// </summary>
        public LabelInfo AddLabel(int id, string key, string displayName, KZH kind, JZH flavor)
		{
			LabelInfo label = new LabelInfo(id, key, displayName, kind, flavor);
			Add(label);
			return label;
		}

		IZH HZH.I(int id, string key, string displayName, KZH kind, JZH flavor)
		{
			LabelInfo label = AddLabel(id, key, displayName, kind, flavor);
			IZH result = label;
			return result;
		}

        /// <summary>
        /// Uses flavor 1, the flavor of most built-in labels.
        /// </summary>
        public LabelInfo AddLabel(int id, string key, string displayName, KZH kind)
		{
			LabelInfo label = AddLabel(id, key, displayName, kind, (JZH)1);
			return label;
		}

        public IZH FindByKey(string key, KZH kind, JZH flavor)
		{
			using(List<IZH>.Enumerator enumerator = GetEnumerator())
			{
				while(enumerator.MoveNext())
				{
					IZH label = enumerator.Current;
					// Kind and flavor only need to share at least one bit with the stored values.
					// For example, asking for kind 65535 matches a label stored with kind 8. The
					// key comparison ignores case.
					bool flag = (label.BJ & kind) != (KZH)0;
					if(flag)
					{
						bool flag2 = (label.VI & flavor) != (JZH)0;
						if(flag2)
						{
							bool flag3 = string.Compare(key, label.AJ, true) == 0;
							if(flag3)
							{
								return label;
							}
						}
					}
				}
			}
			return null;
		}

		public IZH GetOrAdd(string key)
		{
			IZH result = GetOrAdd(key, (KZH)65535);
			return result;
		}

        public IZH GetOrAdd(string key, KZH kind)
		{
			int id = 0;
			bool flag = !string.IsNullOrEmpty(key);
			if(flag)
			{
				// A key that parses as an integer, for example "5", returns null instead of being
				// added. A text key such as "Home" fails to parse, so id stays 0, and if no label
				// matches, a new one is added with "Home" as both key and display name.
				bool flag2 = !int.TryParse(key, out id);
				if(flag2)
				{
					IZH label = FindByKey(key, (KZH)65535,(JZH)2);
					bool flag3 = label == null;
					if(flag3)
					{
						label = AddLabel(id, key, key, (KZH)65535, (JZH)2);
					}
					return label;
				}
			}
			return null;
		}

        public IZH GetOrAdd(CME.XLE entry, KZH kind)
		{
			int id = 0;
			// Unlike the string overload, a numeric label text here is looked up and added like
			// any other text.
			bool flag = !string.IsNullOrEmpty(entry.label);
			if(flag)
			{
				IZH label = FindByKey(entry.label, (KZH)65535, (JZH)2);
				bool flag2 = label == null;
				if(flag2)
				{
					label = AddLabel(id, entry.label, entry.label, (KZH)65535, (JZH)2);
				}
				return label;
			}
			return null;
		}

        public IZH FindById(int id, KZH kind)
		{
			using(List<IZH>.Enumerator enumerator = GetEnumerator())
			{
				while(enumerator.MoveNext())
				{
					IZH label = enumerator.Current;
					bool flag = label.TB == id;
					if(flag)
					{
						// The kind must match exactly. A label added with kind 65535 is therefore
						// not found when the caller asks for kind 8.
						bool flag2 = label.BJ == kind;
						if(flag2)
						{
							return label;
						}
					}
				}
			}
			return null;
		}

        public IZH Find(string key, KZH kind)
		{
			int id;
			// Numeric keys are looked up by id using the caller's kind. Other keys are looked up
			// by text with kind 65535 and flavor 2.
			bool flag = int.TryParse(key, out id);
			IZH result;
			if(flag)
			{
				result = FindById(id, kind);
			}
			else
			{
				result = FindByKey(key, (KZH)65535, (JZH)2);
			}
			return result;
		}

        public string GetDisplayName(int id, KZH kind)
		{
			using(List<IZH>.Enumerator enumerator = GetEnumerator())
			{
				while(enumerator.MoveNext())
				{
					IZH label = enumerator.Current;
					bool flag = label.TB == id;
					if(flag)
					{
						bool flag2 = label.BJ == kind;
						if(flag2)
						{
							return label.BE;
						}
					}
				}
			}
			// Returns an empty string, not null, when no label matches.
			return string.Empty;
		}

        public IZH[] GetByKind(KZH kind)
		{
			List<IZH> labels = new List<IZH>();
			using(List<IZH>.Enumerator enumerator = GetEnumerator())
			{
				while(enumerator.MoveNext())
				{
					IZH label = enumerator.Current;
					// Any shared bit counts, so GetByKind(8 | 32) returns the labels of both
					// kinds, in list order.
					bool flag = (label.BJ & kind) != (KZH)0;
					if(flag)
					{
						labels.Add(label);
					}
				}
			}
			return labels.ToArray();
		}

		IZH HZH.this[int index]
		{
			get
			{
				// Reads the underlying list directly, so an index outside the list throws
				// ArgumentOutOfRangeException.
				return base[index];
			}
		}
	}
}
