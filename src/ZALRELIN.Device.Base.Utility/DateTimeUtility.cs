using System;

namespace ZALRELIN.Device.Base.Utility
{
    /// <summary>
    /// 本地时间与UTC时间的转换（媒体记录中保存UTC时间）
    /// </summary>
    public static class DateTimeUtility
    {
        public static DateTime LocalToUtc(DateTime time)
        {
            return time.ToUniversalTime();
        }

        public static DateTime UtcToLocal(DateTime time)
        {
            return time.ToLocalTime();
        }
    }
}
