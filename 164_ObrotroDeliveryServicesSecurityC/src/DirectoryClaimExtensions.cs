using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Extensions for directory claim type.
    /// </summary>
    public static class DirectoryClaimExtensions
    {
        /// <summary>
        /// The claim type name
        /// </summary>
        public const string DirectoryClaimTypeName = "uri:obrotro.deliveryservices.claim.directoryproperties";

        /// <summary>
        /// Checks whether the claim is of this type
        /// </summary>
        public static bool IsDirectoryClaim(this Claim claim)
        {
            // Ordinal comparison, so the type name must match exactly, including case.
            return string.CompareOrdinal(claim.ClaimType, DirectoryClaimTypeName) == 0;
        }

        /// <summary>
        /// Retrieves the directory user from the directory claim object
        /// </summary>
        public static string DirectoryUser(this Claim claim)
        {
            // For any other claim type this gives null, so it cannot be told apart from a
            // directory claim whose value is null.
            if (!claim.IsDirectoryClaim())
            {
                return null;
            }

            return claim.Value;
        }

        /// <summary>
        /// Extension method to get all the directory claims from the claims principal object.
        /// </summary>
        public static List<Claim> DirectoryClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // Gets every directory claim on the principal.
            return Claim.FindClaims(claimsPrincipal.Claims, DirectoryClaimTypeName);
        }

        /// <summary>
        /// Gets the first directory claim found from the claims principal with no specific order.
        /// </summary>
        public static Claim FirstDirectoryClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Which claim comes first depends on FindClaims ordering; null when there is none.
            return Claim.FindClaims(claimsPrincipal.Claims, DirectoryClaimTypeName).FirstOrDefault();
        }
    }
}
