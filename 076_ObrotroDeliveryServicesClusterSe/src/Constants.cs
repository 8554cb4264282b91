/*
 * Holds the fixed names, instance data keys and timeouts that the cluster service deployment
 * shares.
 */
using System;

namespace Obrotro.DeliveryServices.ClusterService.FeatureInstance
{
    public class Constants
    {
        /// <summary>
        /// Identifies the feature type applied
        /// </summary>
        public const string ClusterServiceFeatureId = "26195210-67DA-430A-AD9B-BFBE07BC1789";
        /// <summary>
        /// Passed to the start service step, which gives the service five minutes to start.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2.0);
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2.0);
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10.0);
        /// <summary>
        /// Keys read from the instance data in Deploy; only the deploy folder is required.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";
        public const string EventSourceKey = "EventSource";
        public const string StartServiceKey = "StartService";
        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
        /// <summary>
        /// Evaluates to Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config, the
        /// config file beside the executable.
        /// </summary>
        public const string ConfigurationFile = ServiceExe + ".config";
        public const string ReadAccessGroupName = "Administrators";
        public const string WindowsServiceName = "ObrotroClusterService";
        public const string FirewallRuleName = "Obrotro Cluster Service";
    }
}
