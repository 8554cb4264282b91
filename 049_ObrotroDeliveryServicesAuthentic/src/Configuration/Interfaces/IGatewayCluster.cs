namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// A cluster of gateway appliances: the members that requests may come through and the
    /// callback web services that confirm their sessions.
    /// </summary>
    public interface IGatewayCluster
    {
        string Name { get; }

        IEnumerable<IGatewayIdentifier> Members { get; }

        WebServiceEndpoints WebServices { get; }
    }
}
