/*
 * Holds the parsed discovery result, where each member stays null when its source element is
 * absent.
 */
using System.Xml;

namespace Obrotro.DeliveryServicesClients.Discovery
{
    public class DiscoveryDocument
    {
        public string AuthEndpoints { get; set; }
        public string StoreEndpoints { get; set; }
        public XmlDocument ServiceRecord { get; set; }
    }
}
