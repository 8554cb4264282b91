namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    using System.Net;

    /// <summary>
    /// One gateway appliance, known by host name, address or both.
    /// </summary>
    public interface IGatewayIdentifier
    {
        string Name { get; }

        IPAddress Address { get; }
    }
}
