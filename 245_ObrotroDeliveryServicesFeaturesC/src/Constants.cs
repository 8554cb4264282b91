/*
 * Shared names for the cluster configuration schema. The attribute and element names feed the
 * ConfigurationProperty attributes of the element classes, so changing a value here changes which
 * XML names are read.
 */
namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    public static class Constants
    {
        public const string UriSchemeHttp = "http";

        public const string UriSchemeHttps = "https";

        public const string SyncInformationElementName = "syncInformation";

        public const string MembersCollectionElementName = "members";

        public const string MemberElementName = "member";

        public const string HostnameAttributeName = "hostname";

        public const string ServerNameAttributeName = "servername";

        public const string CertificateThumbprintAttributeName = "certificateThumbprint";

        public const string IsLiveAttributeName = "isLive";

        public const string AddressAttributeName = "clusterAddress";

        public const string ClusterElementName = "cluster";

        /// <summary>
        /// Combines the group name and the section name below with a slash; keep all three in step
        /// if either part changes.
        /// </summary>
        public const string DeliveryServicesClusterSection = "obrotro.deliveryservices/clusterInformation";

        public const string DeliveryServicesGroupName = "obrotro.deliveryservices";

        public const string DeliveryServicesSectionName = "clusterInformation";

        /// <summary>
        /// Plain http on localhost, using the scheme spelled by UriSchemeHttp.
        /// </summary>
        public const string DefaultClusterAddress = "http://localhost";

        /// <summary>
        /// Name of the separate config file that holds this configuration.
        /// </summary>
        public const string DeliveryServicesClusterConfigFileName = "Obrotro.DeliveryServices.ClusterManagement.Configuration.dll.config";
    }
}
