using System.Xml.Serialization;

using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// 媒体子类型
    /// </summary>
    class EYB : NKQ
    {
        public string I;
        public HNP pw;
        [XmlIgnore]
        public BNP px;
        public EYB()
            : base()
        {

        }
    }
}
