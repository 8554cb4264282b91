/*
 * Contract for a service tied to one access gateway, exposed by Gateway, that looks up access
 * information for a session.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;

    public interface IGallaVikWebService
    {
        AccessGateway Gateway { get; }

        AccessInfo GetAccessInfo(string sessionId, string username, string domain);
    }
}
