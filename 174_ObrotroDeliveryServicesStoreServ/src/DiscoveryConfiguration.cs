/*
 * Holds the parsed discovery settings. Discovery stays null if no section exists.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

    public class DiscoveryConfiguration
    {
        public Discovery Discovery { get; set; }
    }
}
