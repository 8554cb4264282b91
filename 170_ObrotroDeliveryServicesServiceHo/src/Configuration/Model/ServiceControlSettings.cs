using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model
{
    /// <summary>
    /// The settings of one hosted WCF service control: its name, whether it is opened, its place in
    /// the opening order and its endpoint.
    /// </summary>
    public class ServiceControlSettings
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public int Order { get; set; }

        public IEndpoint Endpoint { get; set; }
    }
}
