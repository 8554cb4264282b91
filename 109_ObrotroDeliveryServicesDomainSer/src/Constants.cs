/*
 * Holds the fixed names shared by the deployment code: the InstanceData keys that Deploy reads,
 * the service host executable and its .config file, the two local group names, the default service
 * name, the firewall rule name and the service start timeout.
 */
using System;

namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    public class Constants
    {
        public const string DomainServiceFeatureId = "88E61A71-F70A-47B7-85C5-F6CA6F108410";

        /// <summary>
        /// Keys looked up in the instance's settings dictionary; only DeployFolder is required,
        /// while a missing ServiceName or ServiceDisplayName falls back to a default.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";
        public const string StartServiceKey = "StartService";
        public const string ServiceNameKey = "ServiceName";
        public const string ServiceDisplayNameKey = "ServiceDisplayName";

        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
        /// <summary>
        /// Built at compile time from ServiceExe, so it always names the host executable's own
        /// .config file; Deploy and ConfigureLogging both use it.
        /// </summary>
        public const string ConfigurationFile = ServiceExe + ".config";
        public const string AuthenticatorAccessGroupName = "ObrotroDelegatedAuthenticatorUsers";
        public const string DirectoryClaimFactoryAccessGroupName = "ObrotroDelegatedDirectoryClaimFactoryUsers";
        public const string DefaultDomainServiceName = "ObrotroDefaultDomainService";
        public const string FirewallRuleName = "Obrotro SubscriptionsStore Replication";


        /// <summary>
        /// Passed to StartServiceStep when deployment is asked to start the service.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
    }
}
