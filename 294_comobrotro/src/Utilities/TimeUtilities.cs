/*
 * Returns the current time as whole milliseconds since 1970-01-01, measured from SystemTime.Now,
 * with the fractional part dropped by the long cast.
 */
using System;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Utilities
{
    public static class TimeUtilities
    {
        private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis()
        {
            return (long)(SystemTime.Now - Jan1st1970).TotalMilliseconds;
        }
    }
}
