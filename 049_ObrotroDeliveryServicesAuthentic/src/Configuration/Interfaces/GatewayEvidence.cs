namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    /// <summary>
    /// The request headers and address that a gateway was identified by.
    /// </summary>
    public class GatewayEvidence
    {
        public string GatewayHeader { get; set; }

        public string GatewayVipHeader { get; set; }

        public string RemoteServer { get; set; }

        public string XforwardedForHeader { get; set; }
    }
}
