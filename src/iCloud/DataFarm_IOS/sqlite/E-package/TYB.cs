using System.Drawing;

using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// 图片信息
    /// </summary>
    class TYB : YYB
    {
        /// <summary>
        /// 大小
        /// </summary>
        public new Size I;

        public TYB()
            : base()
        {

        }
    }
}
