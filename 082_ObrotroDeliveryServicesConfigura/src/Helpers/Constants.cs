namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    /// <summary>
    /// Class conatining a list of common constants re-used throughout the project
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// Name field used in the soap header for the remote host version of the Core Service
        /// </summary>
        public const string VersionNameKey = "DeliveryServicesVersion";

        /// <summary>
        /// Name field used in the soap header for the remote host name of the Core Service service
        /// </summary>
        public const string HostNameKey = "DeliveryServicesHostname";

        /// <summary>
        /// Namespace used to identify the DeliveryServices Version and Hostname structures in the soap message
        /// </summary>
        public const string HostHeaderNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";
    }
}
