using Obrotro.DeliveryServices.Security.Tokens.Saml11.Properties;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers 
{
    /// <summary>
    /// Class to provide localisation and constructors for exception messages used within the SAML11 token library.
    /// </summary>
    public static class Saml11Localiser
    {
        /// <summary>
        /// Message to indicate that a token service cannot function as it has no claims principal factory.
        /// </summary>
        /// <param name="tokenServiceId">the token service</param>
        /// <returns>message as a string</returns>
        public static string TokenServiceNoClaimsPrincipalFactory(string tokenServiceId)
        {
            // Formats resource strings with the current culture, so the wording follows the
            // localised resources.
            return string.Format(Resources.TokenServiceNoClaimsPrincipalFactoryFormat, tokenServiceId);
        }

        /// <summary>
        /// Message to indicate that a token service cannot function as it contains a clashing relying party ID.
        /// </summary>
        /// <param name="duplicateId">the duplicate relying party id</param>
        /// <returns>message as a string</returns>
        public static string DuplicateTokenServiceKey(string duplicateId)
        {
            // The duplicate id is placed into the localised format string unchanged.
            return string.Format(Resources.DuplicateTokenServiceKeyFormat, duplicateId);
        }

        /// <summary>
        /// Message to indicate that a token service cannot find a relying party with the id that is presented.
        /// </summary>
        /// <param name="requestedRelyingPartyId">the requested relying party id</param>
        /// <param name="tokenServiceId">the token service id</param>
        /// <returns>message as a string</returns>
        public static string RelyingPartyNotFound(string requestedRelyingPartyId, string tokenServiceId)
        {
            // The argument order must match the placeholders in the resource: requested id first,
            // then the token service id.
            return string.Format(Resources.RelyingPartyNotFoundFormat, requestedRelyingPartyId, tokenServiceId);
        }

        /// <summary>
        /// Message to indicate that a token service does not trust the issuer of a token.
        /// </summary>
        /// <param name="issuerId">the issuer id</param>
        /// <param name="tokenServiceId">the token service id</param>
        /// <returns>message as a string</returns>
        public static string TokenIssuerNotTrusted(string issuerId, string tokenServiceId)
        {
            // The issuer id may be null or empty when the assertion had no Issuer attribute;
            // string.Format renders it as empty.
            return string.Format(Resources.TokenIssuerNotTrustedFormat, issuerId, tokenServiceId);
        }

        /// <summary>
        /// Message to indicate that a token service could not verify a token signature for an issuer.
        /// </summary>
        /// <param name="issuerId">the issuer</param>
        /// <returns>message as a string</returns>
        public static string SignatureNotVerified(string issuerId)
        {
            return string.Format(Resources.SignatureNotVerifiedFormat, issuerId);
        }

        /// <summary>
        /// Message to indicate that the presented token is not for the presenting service.
        /// </summary>
        /// <param name="targetId">the service the token was for</param>
        /// <param name="tokenServiceId">the token service</param>
        /// <returns>message as a string</returns>
        public static string NotForService(string targetId, string tokenServiceId)
        {
            // Target id comes first, then the service id, matching the order used by the caller
            // when the relying party does not match.
            return string.Format(Resources.NotForServiceFormat, targetId, tokenServiceId);
        }

        /// <summary>
        /// Messagfe to indicate that a relying party has no enciphering certificate
        /// </summary>
        /// <param name="relyingPartyId">the relying party</param>
        /// <returns>message as a string</returns>
        public static string RelyingPartyNoEncipherCert(string relyingPartyId)
        {
            return string.Format(Resources.RelyingPartyNoEncipherCertFormat, relyingPartyId);
        }
    }
}
