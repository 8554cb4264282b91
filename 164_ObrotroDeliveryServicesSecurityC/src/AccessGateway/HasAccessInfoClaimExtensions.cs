using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// Extensions for the HasAccessInfoClaim
    /// </summary>
    public static class HasAccessInfoClaimExtensions
    {

        /// <summary>
        /// Checks whether a claim is HasAccessInfoClaim claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True if a claim is a HasAccessInfoClaim claim, false otherwise.</returns>
        public static bool IsHasAccessInfoClaim(this Claim claim)
        {
            // Ordinal comparison, so the type name must match exactly, including case.
            return string.CompareOrdinal(claim.ClaimType, HasAccessInfoClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Determines whether the given claim has a value of true
        /// </summary>
        /// <param name="claim">The gateway claim object.</param>
        /// <returns>true if the claim value is true; false otherwise</returns>
        public static bool HasAccessInfo(this Claim claim)
        {
            // Comparing value against "True" ignoring case accepts "true" and "TRUE" as well; any
            // other value counts as false.
            return claim.IsHasAccessInfoClaim() && string.Compare(bool.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets the specified claim type
        /// </summary>
        /// <param name="claim">The gateway claim object.</param>
        /// <param name="propertyName">The GatewayClaim type</param>
        /// <returns>null if the claim type is not found</returns>
        private static string GetClaimProperty(this Claim claim, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // Gated on HasAccessInfo, not just the type, so a "False" claim yields null for every
            // property even if properties exist.
            if (!claim.HasAccessInfo() || claim.Properties == null || !claim.Properties.ContainsKey(propertyName))
            {
                return null;
            }

            return claim.Properties[propertyName];
        }

        public static string AccessMode(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.AccessModeProperty);
        }

        public static string ClientAddress(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.ClientAddressProperty);
        }

        public static string ClientName(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.ClientNameProperty);
        }

        public static string FarmId(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.FarmIdProperty);
        }

        public static string FarmName(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.FarmNameProperty);
        }

        public static string SessionId(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.SessionIdProperty);
        }

        public static string GatewayName(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.GatewayNameProperty);
        }

        public static string GatewayAddress(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.GatewayAddressProperty);
        }

        public static string AGUsername(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.UsernameProperty);
        }

        public static string AGDomain(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.DomainProperty);
        }

        public static string SslProxyHost(this Claim claim)
        {
            return GetClaimProperty(claim, HasAccessInfoClaim.SslProxyHostProperty);
        }

        public static string[] Conditions(this Claim claim)
        {
            string conditions = GetClaimProperty(claim, HasAccessInfoClaim.ConditionsProperty);
            // Empty as well as null is reported as null, matching the aggregate in
            // CreateHasAccessInfoClaim, which never stores an empty string for conditions.
            if (string.IsNullOrEmpty(conditions))
            {
                return null;
            }

            // Splits on newline only; a condition that itself contains a newline comes back as two
            // entries.
            return conditions.Split(HasAccessInfoClaim.AccessConditonsSeparator);
        }

        public static AccessInfo AccessInfo(this Claim claim)
        {
            // Rebuilds a new AccessInfo each call; a "False" claim gives null, not an empty
            // object.
            if (!claim.HasAccessInfo())
            {
                return null;
            }

            return new AccessInfo()
                       {
                           AccessConditions = claim.Conditions(),
                           AccessMode = claim.AccessMode(),
                           AGDomain = claim.AGDomain(),
                           AGUsername = claim.AGUsername(),
                           ClientAddress = claim.ClientAddress(),
                           ClientName = claim.ClientName(),
                           FarmId = claim.FarmId(),
                           FarmName = claim.FarmName(),
                           GatewayAddress = claim.GatewayAddress(),
                           GatewayName = claim.GatewayName(),
                           SessionId = claim.SessionId(),
                           SslProxyHost = claim.SslProxyHost()
                       };
        }

        /// <summary>
        /// Extension method to get all the access info claims
        /// </summary>
        public static List<Claim> HasAccessInfoClaims(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, HasAccessInfoClaim.ClaimTypeName);
        }

        /// <summary>
        /// Extension method to get the first access info claim
        /// </summary>
        public static Claim FirstHasAccessInfoClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, HasAccessInfoClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
