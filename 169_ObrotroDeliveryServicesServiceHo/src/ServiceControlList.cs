/*
 * Wraps located IWcfServiceControl instances in a list and adds chainable filters. ThatAreEnabled
 * copies only the controls whose settings exist and are enabled. InOrder and InReverseOrder sort
 * the given list in place with WcfServiceControlComparer and return that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    public class ServiceControlList : List<IWcfServiceControl>
    {
        public ServiceControlList(IEnumerable<IWcfServiceControl> controls) : base(controls)
        {
        }
    }

    public static class ServiceControlListExtensions
    {
        private static readonly WcfServiceControlComparer Comparer = new WcfServiceControlComparer();

        public static ServiceControlList InOrder(this ServiceControlList controls)
        {
            // Sorting changes the caller's own list, and List.Sort is not stable, so controls the
            // comparer ranks equal can end in any order.
            controls.Sort(Comparer);
            return controls;
        }

        public static ServiceControlList InReverseOrder(this ServiceControlList controls)
        {
            controls.Sort(Comparer);
            // Reversing after the sort puts the control that ranks last first.
            controls.Reverse();
            return controls;
        }

        public static ServiceControlList ThatAreEnabled(this ServiceControlList controls)
        {
            // Returns a new list and leaves the source unchanged; controls with null settings are
            // dropped.
            return new ServiceControlList(controls.Where(c => c.Settings != null && c.Settings.Enabled));
        }
    }
}
