using System;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// The clock that the services read the local time from.
    /// </summary>
    public static class SystemTime
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
