namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    /// <summary>
    /// A bunch of STATIC and CONSTANT values.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Cluster WCF namespace
        /// </summary>
        public const string ServiceNamespace = "http://localhost/Obrotro/DeliveryServices/ClusterService";

        /// <summary>
        /// ClusterService Local Service URI 
        /// </summary>
        public const string LocalServiceUriFormat = @"net.pipe://localhost/Obrotro/ClusterService";
    }
}
