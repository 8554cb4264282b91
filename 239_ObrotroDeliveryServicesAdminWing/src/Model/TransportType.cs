namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// A transport that the farm dialogs offer for an XML service, with its caption.
    /// </summary>
    public class TransportType
    {
        public string Caption { get; set; }

        public XmlServiceTransport XmlServiceTransport { get; set; }

        public bool RequiresSSLRelayPort { get; set; }
    }
}
