/*
 * Pairs a resource's JSON form with its ResourceInfo so the two can be cached and sorted together.
 */
using Obrotro.Web.StoreProxy.Models.Json;
using Obrotro.DeliveryServicesClients.Resources;

namespace Obrotro.Web.StoreProxy.Models
{
    public class InternalResourceData
    {
        public ResourceData JsonResourceData { get; set; }
        public ResourceInfo ResourceInfo { get; set; }
    }
}
