using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// One farm of a farm set: its servers and how its XML service is reached.
    /// </summary>
    public class FarmSettings
    {
        private readonly List<string> servers = new List<string>();

        public string FarmName { get; set; }

        public Platform Platform { get; set; }

        public FarmType FarmType
        {
            get { return Platform.FarmType; }
        }

        public List<string> Servers
        {
            get { return servers; }
        }

        public string Port { get; set; }

        public XmlServiceTransport TransportType { get; set; }

        public string SSLRelayPort { get; set; }

        public bool LoadBalance { get; set; }
    }
}
