using System;

namespace ZALRELIN.AppData.Common
{
    /// <summary>
    /// Conversions between DateTime and seconds since 1970-01-01 UTC.
    /// </summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The result is local time.
        /// </summary>
        public static DateTime DateTimeFrom1970(double seconds)
        {
            return Epoch1970.AddSeconds(seconds).ToLocalTime();
        }

        public static double ToEpoch1970(DateTime time)
        {
            return (time.ToUniversalTime() - Epoch1970).TotalSeconds;
        }
    }
}
