using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// 类别 文件夹信息
    /// </summary>
    class AYB : KYB
    {
        /// <summary>
        /// 成员列表
        /// </summary>
        public new TYB[] I;

        public AYB()
            : base()
        {

        }
    }
}
