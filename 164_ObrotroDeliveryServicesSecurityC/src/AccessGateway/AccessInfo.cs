/*
 * Holds gateway-reported session details; HasAccessInfoClaim stores each field as a claim
 * property, and the AccessInfo extension rebuilds this object from them.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    public class AccessInfo
    {
        public string SessionId { get; set; }
        public string GatewayName { get; set; }
        public string GatewayAddress { get; set; }
        public string AGUsername { get; set; }
        public string AGDomain { get; set; }
        /// <summary>
        /// Stored newline-joined in one property; an empty array or empty text reads back as null.
        /// </summary>
        public string[] AccessConditions { get; set;}
        public string AccessMode { get; set; }
        public string FarmId { get; set; }
        public string FarmName { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string SslProxyHost { get; set; }
    }
}
