/*
 * Holds one endpoint URL as a plain settable string, outside configuration binding.
 */
namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ServiceEndpoint
    {
        public string Url { get; set; }
    }
}
