/*
 * Names the console's services with fixed strings and gives event-argument extension methods that
 * tell whether an event concerns one of them. Each test returns false for null arguments.
 * Otherwise it compares the event's ServiceName with one constant by exact, case-sensitive ordinal
 * match, so "stores" does not match Stores.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    using System;

    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

    /// <summary>
    /// This class should be used with extreme caution.  
    /// Its the master to detail connection between the services and the scope nodes.
    /// The switch to dependency inject this may be the better alternative.
    /// </summary>
    public static class AdminConsoleServices
    {
        /// <summary>
        /// These constants are the only values the IsFor tests compare against, so changing one
        /// changes which events those tests accept.
        /// </summary>
        public const string AuthenticationServiceName = "Authentication";

        public const string BeaconsServiceName = "Beacons";

        public const string ClusterServiceName = "Cluster";

        public const string FirstTimeConfigurationServiceName = "FirstTimeConfiguration";

        public const string GatewaysServiceName = "Gateways";

        public const string ReceiverForWebServiceName = "ReceiverForWeb";

        public const string RoamingServiceName = "Roaming";

        public const string StoresServiceName = "Stores";

        /// <summary>
        /// The short-circuit &amp;&amp; keeps a null args from being dereferenced.
        /// string.Equals(string) is ordinal, so different casing or extra spaces make the test
        /// false.
        /// </summary>
        public static bool IsForAuthentication(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(AuthenticationServiceName);
        }

        /// <summary>
        /// The same test for certificate-change events, so handlers of either event kind can filter
        /// for Authentication.
        /// </summary>
        public static bool IsForAuthentication(this ServiceCertificateChangedEventArgs args)
        {
            return args != null && args.ServiceName.Equals(AuthenticationServiceName);
        }

        public static bool IsForBeacons(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(BeaconsServiceName);
        }

        public static bool IsForCluster(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(ClusterServiceName);
        }

        public static bool IsForFirstTimeConfiguration(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(FirstTimeConfigurationServiceName);
        }

        public static bool IsForGateways(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(GatewaysServiceName);
        }

        public static bool IsForReceiverForWeb(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(ReceiverForWebServiceName);
        }

        public static bool IsForRoaming(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(RoamingServiceName);
        }

        /// <summary>
        /// A ServiceName of "Stores" returns true, while "Store" or "STORES" returns false.
        /// </summary>
        public static bool IsForStores(this ServiceEventArgs args)
        {
            return args != null && args.ServiceName.Equals(StoresServiceName);
        }
    }
}
