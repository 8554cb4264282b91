namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    using System;

    /// <summary>
    /// A gateway callback web service; after a failed call it is not used again before
    /// NextUsageTime.
    /// </summary>
    public class WebServiceEndpoint
    {
        public Uri WebServiceUri { get; set; }

        public DateTime NextUsageTime { get; set; }
    }
}
