/*
 * Turns a DateTime into Unix seconds.
 */
using System;

namespace Airfight
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static long ToUnixTime(this DateTime time)
        {
            // Converts local time to UTC first; the cast drops any fractional second.
            return (long)(time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
        }
    }
}
