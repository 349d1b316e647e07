using System.Xml.Serialization;

using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// 文件信息
    /// </summary>
    class ZYB : HYB
    {
        public new string I;

        public new string Z;

        public string DL;

        public string LL;

        public byte[] ps;

        public ZYB()
            : base()
        {

        }
        
    }
}
