/*
 * Holds one label: its id, lookup key, display name, kind and flavor, all set only in the
 * constructor and read through the IZH members. ToString returns the display name.
 */
namespace A
{
	internal class LabelInfo:IZH
	{
		private int id;

		private string displayName;

		private string key;

		private KZH kind;

		private JZH flavor;

        public LabelInfo(int id, string key, string displayName, KZH kind, JZH flavor)
		{
			this.id = id;
			this.key = key;
			this.displayName = displayName;
			this.kind = kind;
			this.flavor = flavor;
		}

		public override string ToString()
		{
			return displayName;
		}

        public int TB => id;

        public string BE => displayName;

        public string AJ => key;

        public KZH BJ => kind;

        public JZH VI => flavor;
    }
}
