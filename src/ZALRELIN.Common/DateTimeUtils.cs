using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Seconds since the Mac absolute epoch (2001-01-01 UTC) and the Unix epoch (1970-01-01 UTC).
    /// </summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// From iOS 11 on, sms.db keeps nanoseconds instead of seconds; such values are taken as nanoseconds.
        /// </summary>
        public static DateTime DateTimeFrom2001(double seconds, DateTimeKind kind = DateTimeKind.Local)
        {
            if (Math.Abs(seconds) > 1e11)
            {
                seconds /= 1e9;
            }
            return From(Epoch2001, seconds, kind);
        }

        public static DateTime DateTimeFrom1970(double seconds, DateTimeKind kind = DateTimeKind.Local)
        {
            return From(Epoch1970, seconds, kind);
        }

        public static double ToEpoch2001(DateTime time)
        {
            return (time.ToUniversalTime() - Epoch2001).TotalSeconds;
        }

        public static double ToEpoch1970(this DateTime time)
        {
            return (time.ToUniversalTime() - Epoch1970).TotalSeconds;
        }

        private static DateTime From(DateTime epoch, double seconds, DateTimeKind kind)
        {
            DateTime time = epoch.AddSeconds(seconds);
            return kind == DateTimeKind.Utc ? time : DateTime.SpecifyKind(time.ToLocalTime(), kind);
        }
    }
}
