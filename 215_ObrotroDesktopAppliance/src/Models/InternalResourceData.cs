using Obrotro.DeliveryServicesClients.Resources;

namespace Obrotro.DesktopAppliance.Models
{
    /// <summary>
    /// Pairs the desktop as the pages show it with the ResourceInfo it came from.
    /// </summary>
    public class InternalResourceData
    {
        public ResourceData XmlResourceData { get; set; }
        public ResourceInfo ResourceInfo { get; set; }
    }
}
