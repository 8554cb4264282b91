using System;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    /// <summary>
    /// Shared names, feature ids and timeouts used by both deployment and retraction, so the same
    /// group, firewall rule and service name are created and later removed.
    /// </summary>
    public class Constants
    {

        /// <summary>
        /// The name Subscription Store services registers itself as in Windows Service Controller.
        /// </summary>
        public const string SubscriptionStoreWindowsServiceName = "ObrotroSubscriptionsStore";

        /// <summary>
        /// The id of the Subscription Store feature.
        /// </summary>
        public const string SubscriptionsStoreServiceFeatureId = "43102B74-C9D6-428C-AF31-9A0AF4C14073";

        /// <summary>
        /// The id of the Synchroniser feature.
        /// </summary>
        public const string SubscriptionsSynchronisationFeatureId = "216AEC1F-1E06-4A20-96CF-B16BAD5F6A1D";

        /// <summary>
        /// The Deploy folder property key.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// The event source property key.
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// The start service property key.
        /// </summary>
        public const string StartServiceKey = "StartService";


        /// <summary>
        /// The location of the configuration merge file.
        /// </summary>
        public const string ConfigurationMergeFile = "admin\\ServiceHosting.WindowsServiceHost.exe.merge.config";


        /// <summary>
        /// The location of the configuration unmerge file.
        /// </summary>
        public const string ConfigurationUnMergeFile = "admin\\ServiceHosting.WindowsServiceHost.exe.unmerge.config";


        /// <summary>
        /// The name of the service exe.
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        /// <summary>
        /// The file to configure the service with.
        /// </summary>
        public const string ConfigurationFile = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";

        /// <summary>
        /// The name of the Firewall Rule to add to windows firewall.
        /// </summary>
        public const string FirewallRuleName = "Obrotro SubscriptionsStore Synchronisation";

        /// <summary>
        /// The name of the local group to create and XenApp users to add to.
        /// </summary>
        public const string GroupName = "ObrotroSubscriptionsSyncUsers";

        /// <summary>
        /// Maximum amount of time to wait for the sync service to start.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);

        /// <summary>
        /// Timeout to wait for the sync service to stop.
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
    }
}
