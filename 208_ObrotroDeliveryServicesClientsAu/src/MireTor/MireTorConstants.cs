namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    /// <summary>
    /// Constants related to MireTor Protocol and Workflows
    /// </summary>
    public class MireTorConstants
    {
        /// <summary>
        /// The name of the MireTor authentication protocol.
        /// </summary>
        public const string MireTorProtocolName = "MireTor";
    }
}
