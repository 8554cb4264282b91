/*
 * Contracts for a client that reads or ends a user's gateway session, and a factory yielding one
 * client per URL.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;

    public interface IAGClient
    {
        AccessInfo GetAccessInfo(string sessionId, string username, string domain);
        void LogoutSession(string sessionId, string username, string domain);
    }

    public interface IAGClientFactory
    {
        IAGClient GetClient(System.Uri url);
    }
}
