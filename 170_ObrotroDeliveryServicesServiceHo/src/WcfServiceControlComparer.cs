using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi
{
    /// <summary>
    /// Provides a type-safe Comparer for the IWcfServiceControl type. Sorts controls by ordinal.
    /// </summary>
    public class WcfServiceControlComparer : IComparer<IWcfServiceControl>
    {
        /// <summary>
        /// Compares two service controls by the order of their settings.
        /// </summary>
        /// <param name="x">The first control.</param>
        /// <param name="y">The second control.</param>
        /// <returns>A value less than, equal to or greater than zero.</returns>
        public int Compare(IWcfServiceControl x, IWcfServiceControl y)
        {
            // A null control sorts before any non-null control, and two nulls compare equal, so a
            // list holding nulls can still be sorted.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Controls without settings sort before those with settings, so they come ahead of
            // every ordered control.
            if (x.Settings == null)
            {
                return y.Settings == null ? 0 : -1;
            }

            // With both settings present the Order values decide, e.g. Order 1 before Order 3.
            return y.Settings == null ? 1 : x.Settings.Order.CompareTo(y.Settings.Order);
        }
    }
}
