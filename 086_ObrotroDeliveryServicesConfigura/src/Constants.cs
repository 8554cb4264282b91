using System;

namespace Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance
{
    /// <summary>
    /// Defines common constants values
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The unique identifier of the Configuration Replication feature, as displayed in the feature template
        /// </summary>
        public const string ConfigurationReplicationFeatureId = "E6BB3590-D9BD-4e76-8D4D-A340A8635413";

        /// <summary>
        /// Key for the deployment folder value
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// Key for the event source value
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// Key for the start service value
        /// </summary>
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// The name of the Windows Service host executable file
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost.exe";

        /// <summary>
        /// The configuration file to monitor for changes
        /// </summary>
        public const string ConfigurationFile = ServiceExe + ".config";

        /// <summary>
        /// The name of the entity to grant read access for service deployment folder
        /// </summary>
        public const string ReadAccessGroupName = "Administrators";

        /// <summary>
        /// Name of the replication agent Windows Service
        /// </summary>
        public const string WindowsServiceName = "ObrotroConfigurationReplication";

        /// <summary>
        /// Name of the firewall rule created by the instance.
        /// </summary>
        public const string FirewallRuleName = "Obrotro Configuration Replication";

        /// <summary>
        /// Amount of time to wait for service start operation to complete
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);

        /// <summary>
        /// Amount of time to wait for service stop operation to complete
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The default open timeout period
        /// </summary>
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(1);

        /// <summary>
        /// The default close timeout period
        /// </summary>
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(15);

        /// <summary>
        /// The default send timeout period
        /// </summary>
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(1);

    }
}
