/*
 * Holds the shared names, instance-data keys, file names and timeouts that the deployment code
 * uses to install, configure, start and remove the subscriptions store Windows service.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance
{
    public class Constants
    {
        public const string SubscriptionsStoreServiceFeatureId = "43102B74-C9D6-428C-AF31-9A0AF4C14073";
        /// <summary>
        /// Keys looked up in the instance data during Deploy; DeployFolder must be present and
        /// non-empty, while EventSource and StartService are optional.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// Combined with the deploy folder, this gives both the service install target and the
        /// program the firewall rule applies to.
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
        public const string ConfigurationFile = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";
        public const string AccessGroupName = "ObrotroSubscriptionsStoreServiceUsers";

        /// <summary>
        /// Also forms the virtual account NT Service\ObrotroSubscriptionsStore that is granted
        /// full control of the deploy folder.
        /// </summary>
        public const string SubscriptionStoreWindowsServiceName = "ObrotroSubscriptionsStore";
        public const string PNRSWindowsServiceName = "Obrotro Peer Resolution Service";
        public const string FirewallRuleName = "Obrotro SubscriptionsStore Replication";

        /// <summary>
        /// Five minutes, used as the wait for StartServiceStep when the service is started at
        /// deploy.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
    }
}
