/*
 * Turns int or double counts into TimeSpan values with the matching TimeSpan.From* factory, and
 * shifts the current time by a TimeSpan. Ago and FromNow read SystemTime.Now on every call.
 */
using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    
    public static class TimeExtensions
    {
        public static TimeSpan Days(this int days)
        {
            return TimeSpan.FromDays(days);
        }

        /// <summary>
        /// Fractions carry through. For example, 1.5.Days() is 36 hours.
        /// </summary>
        public static TimeSpan Days(this double days)
        {
            return TimeSpan.FromDays(days);
        }

        public static TimeSpan Hours(this int hours)
        {
            return TimeSpan.FromHours(hours);
        }

        public static TimeSpan Hours(this double hours)
        {
            return TimeSpan.FromHours(hours);
        }

        public static TimeSpan Minutes(this int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static TimeSpan Minutes(this double minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        public static TimeSpan Seconds(this int seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        public static TimeSpan Seconds(this double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// 2.Hours().Ago() is two hours before SystemTime.Now. A negative span moves the result
        /// later instead.
        /// </summary>
        public static DateTime Ago(this TimeSpan time)
        {
            return SystemTime.Now - time;
        }

        public static DateTime FromNow(this TimeSpan time)
        {
            return SystemTime.Now + time;
        }
    }
}
