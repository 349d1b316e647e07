using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;

namespace A
{
    abstract class QLE : HTB, PLE
    {

        [XmlIgnore]
        protected int bx;

        [XmlIgnore]
        private string customId;

        public abstract void AB(string id);

        public abstract string BB();

        public QLE()
        {
            var random = new Random(Guid.NewGuid().GetHashCode());
            this.bx = random.Next();
            QLE item = this;
            {
                Guid guid = Guid.NewGuid();
                item.customId = guid.ToString(DTE.I(7896));
            }
        }
        [XmlIgnore]
        public int I
        {
            get { return this.bx; }
            set { this.bx = value; }
        }

        [XmlIgnore]
        public string Z
        {
            get
            {
                if (!string.IsNullOrEmpty(this.customId))
                {
                    return this.customId;
                }
                return this.BB();
            }
            set
            {
                this.customId = value;
                this.AB(value);
            }
        }
    }


    class RLE : QLE
    {
        public string name = null;

        [XmlIgnore]
        public string I = null;

        [XmlIgnore]
        public string Z = null;

        [XmlIgnore]
        public string ca = null;

        public List<string> members = new List<string>();

        public RLE()
        {
        }

        public override void AB(string id)
        {
            var parts = id.Split('/');
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out this.bx);
            }
        }

        public override string BB()
        {
            return string.Format(DTE.I(7899), this.bx);
        }

    }

    class SLE : QLE
    {
        [XmlElement("first name")]
        public string firstname = null;
        [XmlElement("middle name")]
        public string middlename = null;
        [XmlElement("last name")]
        public string lastname = null;
        public string nickname = null;
        [XmlElement("title")]
        public string prefix = null;
        public string suffix = null;
        [XmlElement("job title")]
        public string jobtitle = null;
        [XmlElement("company name")]
        public string companyname = null;
        public string department = null;
        [XmlElement("last name yomi")]
        public string lastnameyomi = null;
        [XmlElement("first name yomi")]
        public string firstnameyomi = null;
        [XmlElement("middle name yomi")]
        public string middlenameyomi = null;
        public string notes = null;
        [DefaultValue(typeof(DateTime), "")]
        public DateTime birthday;
        [XmlElement("display as company")]
        public string displayascompany = null;

        public byte[] image = null;

        public SLE()
        {
        }

        public override void AB(string id)
        {
            bool parsed = int.TryParse(id, out this.bx);
        }

        public override string BB()
        {
            return string.Format(DTE.I(7918), this.bx);
        }
    }

    class CME : SLE
    {
        [XmlIgnore]
        public string I;

        [XmlIgnore]
        public string Z;

        [XmlIgnore]
        public string AB;

        [XmlIgnore]
        public int cb;

        [XmlIgnore]
        public string BB;

        [XmlIgnore]
        public string CB;

        [XmlIgnore]
        public DateTime cc;

        [XmlIgnore]
        public DateTime cd;

        [XmlIgnore]
        public bool ce;

        public CME()
        {
        }

        public string EB
        {
            get
            {
                return ETB.Z(this.I, this.firstname, this.middlename, this.lastname, this.prefix, this.suffix, true, default(NAI));
            }
            set
            {
                this.I = value;
            }
        }

        public class TLE : QLE
        {

            [XmlIgnore]
            public string I;

            [XmlIgnore]
            public int cf = 0;

            public string[] contact;

            public TLE()
            {
            }

            public override void AB(string id)
            {
                var parts = id.Split('/');
                if (parts.Length == 3)
                {
                    int.TryParse(parts[0], out this.cf);
                    this.I = parts[1];
                    int.TryParse(parts[2], out this.bx);
                }
            }

            public override string BB()
            {
                return string.Format(DTE.I(2300), this.cf, this.I, this.bx);
            }
        }

        public class ULE : TLE
        {
            [XmlIgnore]
            public int I;

            public ULE()
            {
            }
        }

        public class VLE : TLE
        {
            public string value = null;

            public VLE()
            {
            }
        }



        public class WLE : TLE
        {
            public string type;

            public string label;

            [XmlIgnore]
            public string I;

            public WLE()
            {
            }
        }

        public class XLE : WLE
        {
            public string value;
            [XmlIgnore]
            public int I;

            public XLE()
            {
            }
        }

        public class YLE : WLE
        {
            public string user;
            public string service;
            [XmlIgnore]
            public int I;

            public YLE()
            {
            }
        }

        public class ZLE : WLE
        {
            [DefaultValue(typeof(DateTime), "")]
            public DateTime value;

            public ZLE()
            {
            }
        }

        public class AME : WLE
        {
            public string address = null;
            public string country;
            public string state;
            public string city;
            public string sublocality;
            public string street;
            [XmlElement("postal code")]
            public string postcode;
            [XmlIgnore]
            public string I;
            [XmlIgnore]
            public string Z;
            [XmlElement("country code")]
            public string AB;

            public AME()
            {
            }
        }

        public class BME : WLE
        {
            [XmlIgnore]
            public string I;
            [XmlIgnore]
            public string Z;
            [XmlIgnore]
            public string AB;
            [XmlIgnore]
            public string BB;
            [XmlIgnore]
            public string CB;
            [XmlIgnore]
            public string DB;
            [XmlIgnore]
            public string EB;
            public BME()
            {
                base.bx = new Random(Guid.NewGuid().GetHashCode()).Next();
            }
        }
    }

    static class EME
    {
        private static Dictionary<string, DME> typeByLabel = new Dictionary<string, DME>();

        private static Dictionary<DME, string> labelByType = new Dictionary<DME, string>();

        private static Dictionary<DME, string> groupByType;

        private static Dictionary<string, DME> typeByName;

        private static Dictionary<DME, string> nameByType;

        static EME()
        {
            typeByLabel.Add(DTE.I(7925), DME.OB);
            typeByLabel.Add(DTE.I(7932), DME.PB);
            typeByLabel.Add(DTE.I(2212), DME.QB);
            typeByLabel.Add(DTE.I(7939), DME.RB);
            typeByLabel.Add(DTE.I(7946), DME.VB);
            typeByLabel.Add(DTE.I(2025), DME.WB);
            typeByLabel.Add(DTE.I(7967), DME.UB);
            typeByLabel.Add(DTE.I(7978), DME.TB);
            typeByLabel.Add(DTE.I(7983), DME.XB);
            typeByLabel.Add(DTE.I(8000), DME.SB);
            EME.labelByType.Add(DME.OB, DTE.I(7925));
            EME.labelByType.Add(DME.PB, DTE.I(7932));
            EME.labelByType.Add(DME.QB, DTE.I(2212));
            EME.labelByType.Add(DME.RB, DTE.I(7939));
            EME.labelByType.Add(DME.VB, DTE.I(7946));
            EME.labelByType.Add(DME.WB, DTE.I(2025));
            EME.labelByType.Add(DME.UB, DTE.I(7967));
            EME.labelByType.Add(DME.TB, DTE.I(7978));
            EME.labelByType.Add(DME.XB, DTE.I(7983));
            EME.labelByType.Add(DME.SB, DTE.I(8000));
            EME.groupByType = new Dictionary<DME, string>();
            EME.groupByType.Add(DME.OB, DTE.I(1280));
            EME.groupByType.Add(DME.PB, DTE.I(1280));
            EME.groupByType.Add(DME.QB, DTE.I(1280));
            EME.groupByType.Add(DME.RB, DTE.I(1280));
            EME.groupByType.Add(DME.VB, DTE.I(1280));
            EME.groupByType.Add(DME.WB, DTE.I(1280));
            EME.groupByType.Add(DME.XB, DTE.I(1280));
            EME.groupByType.Add(DME.SB, DTE.I(1280));
            EME.groupByType.Add(DME.UB, DTE.I(1578));
            EME.groupByType.Add(DME.TB, DTE.I(1446));
            EME.nameByType = new Dictionary<DME, string>();
            EME.nameByType.Add(DME.Z, DTE.I(8013));
            EME.nameByType.Add(DME.AB, DTE.I(8024));
            EME.nameByType.Add(DME.BB, DTE.I(8033));
            EME.nameByType.Add(DME.OB, DTE.I(1258));
            EME.nameByType.Add(DME.PB, DTE.I(1280));
            EME.nameByType.Add(DME.QB, DTE.I(1329));
            EME.nameByType.Add(DME.RB, DTE.I(1390));
            EME.nameByType.Add(DME.UB, DTE.I(1578));
            EME.nameByType.Add(DME.SB, DTE.I(1412));
            EME.nameByType.Add(DME.TB, DTE.I(1446));
            EME.nameByType.Add(DME.VB, DTE.I(8042));
            EME.nameByType.Add(DME.WB, DTE.I(2042));
            EME.nameByType.Add(DME.XB, DTE.I(8063));
            EME.nameByType.Add(DME.YB, DTE.I(1240));
            EME.typeByName = new Dictionary<string, DME>();
            foreach (KeyValuePair<DME, string> entry in EME.nameByType)
            {
                EME.typeByName.Add(entry.Value, entry.Key);
            }
        }

        public static DME I(string label)
        {
            DME type;
            if (EME.typeByLabel.TryGetValue(label, out type))
            {
                return type;
            }
            return DME.I;
        }

        public static string Z(DME type)
        {
            string label;
            if (EME.labelByType.TryGetValue(type, out label))
            {
                return label;
            }
            return null;
        }

        public static string AB(DME type)
        {
            string group;
            if (EME.groupByType.TryGetValue(type, out group))
            {
                return group;
            }
            return null;
        }

        public static DME BB(string name)
        {
            DME type;
            if (EME.typeByName.TryGetValue(name, out type))
            {
                return type;
            }
            return DME.I;
        }

        public static string CB(DME type)
        {
            string name;
            if (EME.nameByType.TryGetValue(type, out name))
            {
                return name;
            }
            return EME.nameByType[DME.Z];
        }
    }

    static class FME
    {

        private static Dictionary<DME, string> nameByType;

        private static Dictionary<DME, string> extraNameByType;

        private static Dictionary<string, DME> typeByName;

        private static Dictionary<DME, string> keyByType;

        private static Dictionary<string, DME> typeByKey;

        static FME()
        {
            nameByType = new Dictionary<DME, string>();
            nameByType.Add(DME.Z, DTE.I(8013));
            nameByType.Add(DME.AB, DTE.I(8024));
            nameByType.Add(DME.BB, DTE.I(8033));
            nameByType.Add(DME.CB, DTE.I(8080));
            nameByType.Add(DME.DB, DTE.I(8093));
            nameByType.Add(DME.EB, DTE.I(8102));
            nameByType.Add(DME.FB, DTE.I(8119));
            nameByType.Add(DME.HB, DTE.I(8136));
            nameByType.Add(DME.IB, DTE.I(8147));
            nameByType.Add(DME.JB, DTE.I(8166));
            extraNameByType = new Dictionary<DME, string>();
            extraNameByType.Add(DME.LB, DTE.I(970));
            extraNameByType.Add(DME.GB, DTE.I(8189));
            extraNameByType.Add(DME.MB, DTE.I(8222));
            extraNameByType.Add(DME.NB, DTE.I(1004));
            typeByName = new Dictionary<string, DME>();
            foreach (KeyValuePair<DME, string> keyValuePair in nameByType)
            {
                typeByName.Add(keyValuePair.Value, keyValuePair.Key);
            }
            foreach (KeyValuePair<DME, string> keyValuePair2 in extraNameByType)
            {
                typeByName.Add(keyValuePair2.Value, keyValuePair2.Key);
            }
            keyByType = new Dictionary<DME, string>();
            keyByType.Add(DME.Z, DTE.I(914));
            keyByType.Add(DME.AB, DTE.I(674));
            keyByType.Add(DME.BB, DTE.I(734));
            keyByType.Add(DME.CB, DTE.I(700));
            keyByType.Add(DME.DB, DTE.I(944));
            keyByType.Add(DME.EB, DTE.I(8267));
            keyByType.Add(DME.FB, DTE.I(8282));
            keyByType.Add(DME.GB, DTE.I(8297));
            keyByType.Add(DME.HB, DTE.I(884));
            keyByType.Add(DME.IB, DTE.I(8314));
            keyByType.Add(DME.JB, DTE.I(1144));
            keyByType.Add(DME.MB, DTE.I(1034));
            keyByType.Add(DME.NB, DTE.I(1004));
            typeByKey = new Dictionary<string, DME>();
            foreach (KeyValuePair<DME, string> keyValuePair in keyByType)
            {
                typeByKey.Add(keyValuePair.Value, keyValuePair.Key);
            }
        }

        public static DME I(string name)
        {
            DME type;
            if (FME.typeByName.TryGetValue(name, out type))
            {
                return type;
            }
            return DME.I;
        }

        public static DME Z(string key)
        {
            DME type;
            if (FME.typeByKey.TryGetValue(key, out type))
            {
                return type;
            }
            return DME.Z;
        }

        public static string AB(DME type)
        {
            string name;
            if (FME.nameByType.TryGetValue(type, out name))
            {
                return name;
            }
            if (FME.extraNameByType.TryGetValue(type, out name))
            {
                return name;
            }
            return FME.nameByType[DME.Z];
        }

        public static bool I(DME type)
        {
            return FME.nameByType.ContainsKey(type);
        }
    }

    class GME
    {
        public GME()
        {
        }
    }
}
