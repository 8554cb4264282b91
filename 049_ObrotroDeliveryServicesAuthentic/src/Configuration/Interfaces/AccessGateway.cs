namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    /// <summary>
    /// The gateway a request came through: its cluster, the gateway itself, the request evidence
    /// that identified it and the callback web services of its cluster.
    /// </summary>
    public class AccessGateway
    {
        public string Cluster { get; set; }

        public GatewayEvidence Evidence { get; set; }

        public IGatewayIdentifier Identifier { get; set; }

        public WebServiceEndpoints WebServices { get; set; }
    }
}
