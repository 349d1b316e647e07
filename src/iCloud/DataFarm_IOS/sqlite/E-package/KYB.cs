using System.Xml.Serialization;

namespace A
{
    /// <summary>
    /// 类型信息
    /// </summary>
    class KYB : EYB
    {
        public new long I;

        public string py;

        public KYB()
            : base()
        {

        }
    }
}
