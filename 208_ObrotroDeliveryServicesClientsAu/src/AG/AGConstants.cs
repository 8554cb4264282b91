/*
 * Holds the GallaVik protocol name, the same text as AGAuthenticator's Authorization scheme.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    public class AGConstants
    {
        public const string ObrotroAGProtocolName = "GallaVik";
    }
}
