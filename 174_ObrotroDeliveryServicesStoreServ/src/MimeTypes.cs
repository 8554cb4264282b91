namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    /// <summary>
    /// These are the two content types the discovery endpoint chooses between, based on the Accept
    /// header.
    /// </summary>
    public static class MimeTypes
    {
        public static readonly string DiscoveryDocument = "application/vnd.obrotro.discovery+xml";
        public static readonly string ProvisioningFile = "application/vnd.obrotro.receiver.configure";
    }
}
