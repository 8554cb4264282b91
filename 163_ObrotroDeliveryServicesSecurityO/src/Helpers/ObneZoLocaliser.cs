/*
 * Builds localized messages by filling a resource format string with the given key or service id
 * through string.Format. ClaimsAuthRequiredAttribute uses these messages in
 * ConfigurationErrorsException when the token manager is missing, route data lacks a token service
 * id, or the manager lacks the named service.
 */
using Obrotro.DeliveryServices.Security.ObneZo.Properties;

namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    public static class ObneZoLocaliser
    {
        public static string NoTokenServiceFound(string tokenServiceId)
        {
            return string.Format(Resources.NoTokenServiceFoundFormat, tokenServiceId);
        }

        public static string RouteDataTokenManagerKeyNotFound(string tokenManagerKey)
        {
            return string.Format(Resources.RouteDataTokenManagerKeyNotFoundFormat, tokenManagerKey);
        }

        public static string RouteDataTokenServiceIdKeyNotFound(string tokenServiceKey)
        {
            return string.Format(Resources.RouteDataTokenServiceIdKeyNotFoundFormat, tokenServiceKey);
        }

        public static string TokenServiceNoTrustedIssuers(string tokenServiceId)
        {
            return string.Format(Resources.TokenServiceNoTrustedIssuersFormat, tokenServiceId);
        }
    }
}
