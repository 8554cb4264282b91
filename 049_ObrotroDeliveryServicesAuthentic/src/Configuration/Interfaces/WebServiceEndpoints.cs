namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The callback web services of a gateway cluster, in the order they are tried, and how long
    /// one that failed is left out.
    /// </summary>
    public class WebServiceEndpoints : List<WebServiceEndpoint>
    {
        public TimeSpan IgnoreFailedEndpointDuration { get; set; }
    }
}
