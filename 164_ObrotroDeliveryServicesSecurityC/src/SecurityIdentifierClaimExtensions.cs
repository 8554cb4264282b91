using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Extends <see cref="Security.Claims.Claim"/> to add extra capabilities for claims that are sids.
	///
	/// Use this extension class to be able to use the Groups and User extension methods.
    /// </summary>
    public static class SecurityIdentifierClaimExtensions
    {
        /// <summary>
        /// Determines the claim type is a sid claim type.
        /// </summary>
        /// <param name="claim">The reference to the claim on which this extension must be applied.</param>
        /// <returns>True if the current claim is a sid claim type.</returns>
        public static bool IsSecurityIdentifierClaim(this Security.Claims.Claim claim)
        {
            // Ordinal comparison, so the match is case-sensitive and culture-independent: a claim
            // type that differs only in letter case is not treated as a sid claim.
            return string.CompareOrdinal(
                claim.ClaimType,
                "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid") == 0;
        }

        /// <summary>
        /// Get the User property from the claim.
        /// </summary>
        /// <param name="claim">The reference to the claim on which this extension must be applied.</param>
        /// <returns>The User value if the claim is a sid claim-type. Null otherwise.</returns>
        public static string User(this Security.Claims.Claim claim)
        {
            // A non-sid claim yields null rather than its value, so callers can tell "not a sid
            // claim" apart from an empty user value.
            if (!claim.IsSecurityIdentifierClaim())
            {
                return null;
            }
            return claim.Value;
        }

        /// <summary>
        /// Get the Groups property from the claim.
        /// </summary>
        /// <param name="claim">The reference to the claim on which this extension must be applied.</param>
        /// <returns>The Group value if the claim is a sid claim-type. Null otherwise.</returns>
        public static ICollection<string> Groups(this Security.Claims.Claim claim)
        {
            // Null here means "not a sid claim"; a sid claim with no group list still gets an
            // empty collection, never null.
            if (!claim.IsSecurityIdentifierClaim())
            {
                return null;
            }

            List<string> groups = new List<string>();
            // A sid claim may carry no properties at all or no groups entry; both cases fall
            // through to the empty list.
            if (claim.Properties != null && claim.Properties.ContainsKey(SecurityIdentifierClaim.GroupsProperty))
            {
                var groupList = claim.Properties[SecurityIdentifierClaim.GroupsProperty];
                if (!string.IsNullOrEmpty(groupList))
                {
                    // Split keeps empty entries, so a list such as "a,,b" (if comma is a
                    // separator) gives three items, one of them empty.
                    string[] groupNameArray = groupList.Split(SecurityIdentifierClaim.Separators);
                    groups.AddRange(groupNameArray);
                }
            }
            return groups;
        }

        #region ClaimsPrincipal extensions

        /// <summary>
        /// Get the set of sid claims from the claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">The reference to the claims principal to get the claim from.</param>
        /// <returns>At most we would expect one sid claim per claims principal.</returns>
        public static List<Security.Claims.Claim> SecurityIdentifierClaims(this IClaimsPrincipal claimsPrincipal)
        {
            return Security.Claims.Claim.FindClaims(
                claimsPrincipal.Claims, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid");
        }

        /// <summary>
        /// Get the first sid claim from the claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">The reference to the claims principal to get the claim from.</param>
        /// <returns>The first sid claim from the claims principal.</returns>
        public static Security.Claims.Claim FirstSecurityIdentifierClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Returns null when the principal holds no sid claim; when several exist, only the
            // first in FindClaims order is returned.
            return Security.Claims.Claim.FindClaims(
                claimsPrincipal.Claims, "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid").FirstOrDefault();
        }

        #endregion

    }
}
