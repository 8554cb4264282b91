using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Extensions for the HasClientCertificateClaim
    /// </summary>
    public static class HasClientCertificateClaimExtensions
    {

        /// <summary>
        /// Checks whether a claim is HasClientCertificateClaim claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True if a claim is a HasClientCertificateClaim claim, false otherwise.</returns>
        public static bool IsClientCertificateClaim(this Claim claim)
        {
            // Ordinal comparison, so the type name must match exactly, including case.
            return string.CompareOrdinal(claim.ClaimType, HasClientCertificateClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Determines whether the given claim has a value of true
        /// </summary>
        /// <param name="claim">The client certificate claim object.</param>
        /// <returns>true if the claim value is true; false otherwise</returns>
        public static bool HasClientCertificate(this Claim claim)
        {
            // Only "True" in any casing counts; the "False" form made without a certificate
            // returns false.
            return IsClientCertificateClaim(claim) && string.Compare(bool.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets the specified claim type
        /// </summary>
        /// <param name="claim">The client certificate claim object.</param>
        /// <param name="propertyName">The property name</param>
        /// <returns>null if the claim type is not found</returns>
        private static string GetClaimProperty(this Claim claim, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // Checks only the type, not the value, so a "False" claim falls through to the missing
            // key or null properties and gives null.
            if (!claim.IsClientCertificateClaim() || claim.Properties == null || !claim.Properties.ContainsKey(propertyName))
            {
                return null;
            }
    
            return claim.Properties[propertyName];     
        }

        public static string CertificateSubject(this Claim claim)
        {
            return GetClaimProperty(claim, HasClientCertificateClaim.SubjectProperty);     
        }

        public static string CertificateIssuer(this Claim claim)
        {
            return GetClaimProperty(claim, HasClientCertificateClaim.IssuerProperty);     
        }

        public static string CertificateSerialNumber(this Claim claim)
        {
            return GetClaimProperty(claim, HasClientCertificateClaim.SerialNumberProperty);     
        }

        /// <summary>
        /// -1 means no usable key size: wrong claim type, no certificate, or text that is not an
        /// integer.
        /// </summary>
        public static int CertificateKeySize(this Claim claim)
        {
            string certKeySize = GetClaimProperty(claim, HasClientCertificateClaim.KeySizeProperty);
            if (certKeySize == null)
            {
                return -1;
            }

            int parsedKeySize;
            if (!int.TryParse(certKeySize, out parsedKeySize))
            {
                return -1;
            }

            return parsedKeySize; 
        }

        /// <summary>
        /// Default DateTime (MinValue) stands for no date; the stored value is UTC in round-trip
        /// format.
        /// </summary>
        public static DateTime CertificateValidFrom(this Claim claim)
        {
            string certValidFrom = GetClaimProperty(claim, HasClientCertificateClaim.ValidFromProperty);
            if (certValidFrom == null)
            {
                return new DateTime();
            }

            DateTime parsedValidFrom;
            // TryParse uses the current culture and by default gives local time for a UTC "o"
            // string, so the Kind and value may differ from the stored UTC.
            if (!DateTime.TryParse(certValidFrom, out parsedValidFrom))
            {
                return new DateTime();
            }

            return parsedValidFrom;     
        }

        /// <summary>
        /// Default DateTime (MinValue) stands for no date, the same as CertificateValidFrom.
        /// </summary>
        public static DateTime CertificateValidUntil(this Claim claim)
        {
            string certValidUntil = GetClaimProperty(claim, HasClientCertificateClaim.ValidUntilProperty);
            if (certValidUntil == null)
            {
                return new DateTime();
            }

            DateTime parsedValidUntil;
            if (!DateTime.TryParse(certValidUntil, out parsedValidUntil))
            {
                return new DateTime();
            }

            return parsedValidUntil;    
        }

        /// <summary>
        /// Extension method to get all the client certificate claims
        /// </summary>
        public static List<Claim> HasClientCertificateClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // Gets every client certificate claim on the principal.
            return Claim.FindClaims(claimsPrincipal.Claims, HasClientCertificateClaim.ClaimTypeName);
        }

        /// <summary>
        /// Extension method to get the first client certificate claim
        /// </summary>
        public static Claim FirstHasClientCertificateClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Which claim comes first depends on FindClaims ordering; null when there is none.
            return Claim.FindClaims(claimsPrincipal.Claims, HasClientCertificateClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
