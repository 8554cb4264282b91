/*
 * Names the two explicit forms protocol variants as constants and provides a factory that builds a
 * new ExplicitAuthenticator on each CreateInstance call, so callers never share an authenticator.
 */
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;

using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class ExplicitConstants
    {
        public const string CUSTOM_FORMS = "CustomForms";
        public const string EXPLICIT_FORMS = "ExplicitForms";
    }

    public class ExplicitAuthenticatorFactory : IExplicitAuthenticatorFactory
    {
        public IExplicitAuthenticator CreateInstance()
        {
            return new ExplicitAuthenticator();
        }
    }
}
