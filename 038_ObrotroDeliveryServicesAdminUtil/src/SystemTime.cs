/*
 * Provides a replaceable UTC clock: assign NowFunc to fix the time, and Reset restores the system
 * clock.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public static class SystemTime
    {
        public static DateTime UtcNow
        {
            get { return NowFunc(); }
        }

        public static void Reset()
        {
            NowFunc = () => DateTime.UtcNow;
        }

        public static Func<DateTime> NowFunc = () => DateTime.UtcNow;
    }
}
