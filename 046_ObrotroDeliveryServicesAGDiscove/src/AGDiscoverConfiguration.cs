/*
 * Holds the discovery URL that the discover endpoint sends back.
 */
namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    public class AGDiscoverConfiguration
    {
        public string DiscoverUrl { get; set; }
    }
}
