namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    /// <summary>
    /// Counts the routes that were left out of the endpoints, by reason.
    /// </summary>
    public class InvalidEndpointsState
    {
        public int EmptyEndpointCount { get; set; }

        public int CapabilitiesWithoutEndpointCount { get; set; }
    }
}
