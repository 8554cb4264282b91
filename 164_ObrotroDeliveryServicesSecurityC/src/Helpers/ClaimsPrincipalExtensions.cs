namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// <summary>
    ///   claims principal extensions
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        public const string AGBasicAuthenticationMethod = "Obrotro AG Basic";

        /// <summary>
        /// Checks if the claims principal is a Reverse Web proxy like Cogo in SmartCard mode, i.e. if there is no password
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns></returns>
        public static bool IsSmartCard(this IClaimsPrincipal claimsPrincipal)
        {
            Claim claim = claimsPrincipal.FirstHasClientCertificateClaim();
            if (claim != null)
            {
                return claim.HasClientCertificate();
            }
            bool hasPassword = false;
            Claim pwdClaim = claimsPrincipal.FirstHasPasswordClaim();
            if (pwdClaim != null)
            {
                hasPassword = pwdClaim.HasPassword();
            }
            // The authentication type is compared ordinally and case-sensitively through ==.
            return claimsPrincipal.AuthenticationType == AGBasicAuthenticationMethod && !hasPassword;
        }
    }
}
