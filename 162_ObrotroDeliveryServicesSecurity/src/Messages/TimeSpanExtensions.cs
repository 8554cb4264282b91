using System;
using System.Globalization;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// Writes time spans in the invariant constant form that TimeSpan.Parse reads back, e.g.
    /// "1.02:03:04" or "00:30:00".
    /// </summary>
    public static class TimeSpanExtensions
    {
        public static string ToCanonicalString(this TimeSpan timeSpan)
        {
            return timeSpan.ToString("c", CultureInfo.InvariantCulture);
        }
    }
}
