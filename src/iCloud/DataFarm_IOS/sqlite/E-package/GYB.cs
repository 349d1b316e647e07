using ZALRELIN.Device;
namespace A
{
    /// <summary>
    /// 媒体类型 子类型
    /// </summary>
    class GYB : ZYB
    {
        public new MediaCategoryType I;
        public GYB()
        {
        }
    }
}
