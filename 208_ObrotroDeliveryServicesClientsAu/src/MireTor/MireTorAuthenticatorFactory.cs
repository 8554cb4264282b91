/*
 * Returns a fresh MireTorAuthenticator per call; callers must then set its token parameters.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    public class MireTorAuthenticatorFactory : IMireTorAuthenticatorFactory
    {
        public IMireTorAuthenticator GetInstance() { return new MireTorAuthenticator(); }
    }
}
