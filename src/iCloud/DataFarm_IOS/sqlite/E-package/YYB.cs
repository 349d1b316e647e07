using System.ComponentModel;

using ZALRELIN.Device;
namespace A
{
    class YYB : GYB
    {
        public new long I;

        public double pt;

        public string pu;

        public new string Z;

        public new string DL;

        [DefaultValue(0)]
        public int pv = 0;

        public YYB() : base()
        {

        }
    }
}
