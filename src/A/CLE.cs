/*
 * Holds the data for one contact account: id, name, type, source, enabled flag, tag and count,
 * each exposed as a property. Only Count is read-only.
 */
using System;

namespace A
{
	internal class ContactAccount:CAI
	{
		protected string name;

		protected string type;

		protected int count;

		private int id;

		private DAI source;

		private bool enabled;

        private string tag;

        /// <summary>
        /// Leaves enabled false and every reference field null, unlike the full constructor, which
        /// sets enabled to true.
        /// </summary>
        public ContactAccount() { }

        public ContactAccount(int id, string name, string type, DAI source)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			this.source = source;
			enabled = true;
		}

		public virtual object Clone()
		{
			// MemberwiseClone gives a shallow copy, so the copy shares the same source object; the
			// result is passed through RTE.I before it is returned.
			ContactAccount copy = RTE.I(MemberwiseClone());
			return copy;
		}

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public DAI Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

        /// <summary>
        /// No code in this class assigns count, so it stays 0 unless a subclass sets the protected
        /// field.
        /// </summary>
        public int Count => count;

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
		}
	}
}
