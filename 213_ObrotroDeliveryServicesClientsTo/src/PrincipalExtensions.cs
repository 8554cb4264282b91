/*
 * Reads a display name from a principal's claims. It finds the first claim of the
 * directory-properties type, then the first property in it named displayName, and returns that
 * property's value. It returns null when the claim, its property list, the property or a non-empty
 * value is absent.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Security.Claims.Xml;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public static class PrincipalExtensions
    {
        public const string DIRECTORY_PROPERTIES_CLAIM = "uri:obrotro.deliveryservices.claim.directoryproperties";
        public const string DISPLAY_NAME_PROPERTY = "displayName";

        /// <summary>
        /// The extension form delegates to the static method, so both call styles run the same
        /// lookup.
        /// </summary>
        public static string GetDisplayName(this Principal principle)
        {
            return GetDisplayNameProperty(principle);
        }

        public static string GetDisplayNameProperty(Principal principle)
        {
            if (principle == null)
            {
                throw new ArgumentNullException("principle");
            }

            // The claim type is compared with String.Equals, which is ordinal and case-sensitive.
            var directoryClaim = principle.Claims.FirstOrDefault(claim => claim.ClaimType.Equals(DIRECTORY_PROPERTIES_CLAIM));
            if (directoryClaim == null || directoryClaim.Properties == null) return null;

            var displayNameProperty = directoryClaim.Properties.FirstOrDefault(property => DISPLAY_NAME_PROPERTY.Equals(property.Name));
            // An empty value counts as missing, so callers only ever get null or a non-empty name.
            if (displayNameProperty != null && !String.IsNullOrEmpty(displayNameProperty.Value)) return displayNameProperty.Value;

            return null;
        }
    }
}
