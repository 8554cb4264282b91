namespace Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance
{
    using System;

    /// <summary>
    /// Hold the constant values for PeerResolutionService Feature Instance
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The class type GUID defined in the Spec
        /// </summary>
        public const string PeerResolutionClassId = "030DE786-4C97-4DD1-A03A-DCEF2BB58E8C";

        /// <summary>
        /// Key used to indicate the actual deployment location of the feature's binaries.
        /// </summary>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// Key used to indicate whether a default event source is to be used.
        /// </summary>
        public const string CreateDefaultEventSourceKey = "CreateDefaultEventSource";

        /// <summary>
        /// Key used to indicate a name for event source.
        /// </summary>
        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// Key used to indicate whether to start the service or not
        /// </summary>
        public const string StartServiceKey = "StartService";

        /// <summary>
        /// Name of the executable.
        /// </summary>
        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        /// <summary>
        /// Name of the Configuration file
        /// </summary>
        public const string ConfigurationFileName = ServiceExe + ".config";

        /// <summary>
        /// Name of the service to install.
        /// </summary>
        public const string WindowsServiceName = "Obrotro Peer Resolution Service";

        /// <summary>
        /// Name of the access group to create
        /// </summary>
        public const string AccessGroupName = "ObrotroPNRSUsers";

        /// <summary>
        /// Start timeout as exposed to MSI: 5 minutes.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300.0);

        /// <summary>
        /// Shutdown timeout as exposed to MSI: 30 seconds.
        /// </summary>
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30.0);
    }
}
