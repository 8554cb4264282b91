// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Provides extension methods to take clock skew into account when storing and retrieving a DateTime.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Settings
{
    using System;

    /// <summary>
    /// Provides extension methods to take clock skew into account when storing and retrieving a DateTime.
    /// </summary>
    public static class ClockSkewDateTimeExtensions
    {
        /// <summary>
        /// Tells whether the time in question falls within the specified range plus a bit of wiggle room.
        /// </summary>
        /// <param name="testTime">The time in UTC.</param>
        /// <param name="start">The start of the range in UTC.</param>
        /// <param name="end">The end of the range in UTC.</param>
        /// <returns>Whether the test time falls within the prescribed range.</returns>
        public static bool IsInRangeAllowingForClockSkew(this DateTime testTime, DateTime start, DateTime end)
        {
            // The skew widens the window on both sides. With a skew of 5 minutes and a range of
            // 10:00 to 11:00, the test accepts 09:55 up to, but not including, 11:05.
            TimeSpan allowedSkew = ClockSkew.Allowed;
            DateTime rangeStart = start - allowedSkew;
            DateTime rangeEnd = end + allowedSkew;
            // The start is inclusive and the end is exclusive. Both sides are compared as raw
            // DateTime values, so all three arguments should use the same Kind, which the
            // parameters say is UTC.
            return testTime >= rangeStart && testTime < rangeEnd;
        }
    }
}
