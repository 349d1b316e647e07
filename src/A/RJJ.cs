/*
 * Describes a container with an id, name, detail text, a type, an enabled flag, an identifier and
 * a count. Each value has a get/set property except the count, which is read-only here and can be
 * changed only by derived classes through the protected field.
 */
namespace A
{
    internal class RMB : CRP
    {
        protected string name;
        protected string detail;
        protected int count;
        int id;
        URP type;
        bool enabled;
        string identifier;

        public RMB() { }
        /// <summary>
        /// Only this constructor sets enabled to true. The parameterless one leaves it false and
        /// leaves the other fields at their defaults.
        /// </summary>
        public RMB(int id, string name, string detail, URP type)
        {
            this.id = id;
            this.name = name;
            this.detail = detail;
            this.type = type;
            enabled = true;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so reference fields such as strings are shared.
        /// The copy is passed through PKB.I and then cast back to RMB.
        /// </summary>
        public virtual object RV()
        {
            RMB item = (RMB)PKB.I(this.MemberwiseClone());
            return item;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string IB
        {
            get { return name; }
            set { name = value; }
        }

        public string GP
        {
            get { return detail; }
            set { detail = value; }
        }

        public URP YP
        {
            get { return type; }
            set { type = value; }
        }

        public int AU
        {
            get { return count; }
        }

        public bool EP
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

    }
}
