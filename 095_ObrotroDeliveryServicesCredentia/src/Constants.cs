using System;

namespace Obrotro.DeliveryServices.CredentialWallet.FeatureInstance
{
    public class Constants
    {
        // feature ids
        public const string CredentialWalletFeatureId =  "dc573003-ee17-4775-a175-39b894536d35";

        /// <summary>
        /// Property key for the folder name the service will install into.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// Property key for the source name used for logging.
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// Property key for whether the service should be started or not on install.
        /// </summary>
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// Property key for whether this is a clustered deployment
        /// </summary>
        public const string ClusterKey = "Cluster";
        /// <summary>
        /// Upper bound the start step waits for the service to reach running after install, 300
        /// seconds. Nothing shown here uses the shutdown timeout.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300.0);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30.0);

        /// <summary>
        /// The deployer points the service install and the firewall rule at this file inside the
        /// deploy folder, so it has to match the host file name among the template files.
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe";
        /// <summary>
        /// Deploy records the deploy folder plus this name as the configuration location. Example:
        /// with a deploy folder of "C:\CW" it becomes
        /// "C:\CW\Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe.config".
        /// </summary>
        public const string ConfigurationFile = ServiceExe + ".config";
        public const string ReadAccessGroupName = "ObrotroCWServiceReadUsers";
        public const string WriteAccessGroupName = "ObrotroCWServiceWriteUsers";
        /// <summary>
        /// The deployment aborts if a service with this name already exists, and retraction removes
        /// the service by this name.
        /// </summary>
        public const string CredentialWalletWindowsServiceName = "ObrotroCredentialWallet";
        public const string PNRSWindowsServiceName = "Obrotro Peer Resolution Service";
        public const string FirewallRuleName = "Obrotro Credential Wallet Replication";
    }
}
