using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// A store's secure gateway: whether it is used, its address and port and its ticket
    /// authority URLs.
    /// </summary>
    public class SecureAccessOptions
    {
        private readonly List<string> staUrls = new List<string>();

        public bool EnableSecureGateway { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        public List<string> STAUrls
        {
            get { return staUrls; }
        }
    }
}
