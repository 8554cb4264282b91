/*
 * Hands out a new, unconfigured AGAuthenticator on every CreateInstance call.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    public class AGAuthenticatorFactory : IAGAuthenticatorFactory
    {
        public IAGAuthenticator CreateInstance() { return new AGAuthenticator(); }
    }
}
