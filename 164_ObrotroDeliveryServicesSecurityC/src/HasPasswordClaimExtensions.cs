/*
 * Reads and acts on has-password claims. Type and value checks gate every other operation, the
 * property checks require all three wallet keys, and GetPassword and DeletePassword hand the
 * stored reference and key to Proxy. The methods differ on a claim without a password: GetExpiry
 * throws, GetPassword returns null and DeletePassword does nothing. The two principal extensions
 * pick such claims out of a principal's claim list.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    public static class HasPasswordClaimExtensions
    {
        /// <summary>
        /// Matches the claim type by exact ordinal comparison, so a type differing only in case is
        /// not treated as a has-password claim. The claim must not be null; the static wrappers on
        /// HasPasswordClaim ensure this.
        /// </summary>
        public static bool IsHasPasswordClaim(this Claim claim)
        {
            return String.CompareOrdinal(claim.ClaimType, HasPasswordClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        ///   Determine if the header value is a password 
        /// </summary>
        /// <param name = "claim">The claim containing the password</param>
        /// <returns>
        ///   Returns a value indicating if the header Value is a password 
        /// </returns>
        public static bool HasPassword(this Claim claim)
        {
            // The value must be the text True ignoring case, so True, true and TRUE all count,
            // while False or any other text does not.
            return claim.IsHasPasswordClaim() &&
                   0 == String.Compare(Boolean.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///   Gets the expires time of when the encrypted password in this claim expires
        /// </summary>
        /// <param name = "claim">The claim containing the encrypted password and expiry time.</param>
        /// <returns>When the encrypted password expires.</returns>
        /// <exception cref = "ArgumentOutOfRangeException"></exception>
        public static DateTime GetExpiry(this Claim claim)
        {
            // A claim without a password is a caller error here, reported as
            // ArgumentOutOfRangeException rather than as a null or default date.
            if (!claim.HasPassword())
            {
                throw new ArgumentOutOfRangeException("claim", Resources.ClaimIsNotHasPassword);
            }
            // All three keys are required even though only the expiry is read, so a claim missing
            // its reference or key is rejected here too.
            if (claim.Properties == null ||
                !claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidProperties(claim.Properties);
                throw new PasswordClaimInvalidException(Resources.HasPasswordClaimInvalidProperties);
            }
            DateTime expires;
            string expiresAsString = claim.Properties[HasPasswordClaim.ExpiryProperty];
            // DateTime.TryParse uses the current culture's rules. The round-trip text written by
            // Proxy.StorePassword parses, while empty or unrecognized text is logged and rejected.
            if (!DateTime.TryParse(expiresAsString, out expires))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidExpiry(expiresAsString);
                throw new PasswordClaimInvalidException(ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(expiresAsString));
            }
            return expires;
        }

        /// <summary>
        /// Trys to find a matching password for the given claim
        /// </summary>
        /// <param name = "claim"></param>
        /// <returns>Returns the password for the matching claim, otherwise returns null.</returns>
        public static string GetPassword(this Claim claim)
        {
            if (!claim.HasPassword())
            {
                // This is not an error here: a False or foreign claim returns null so that callers
                // can test for a missing password.
                return null;
            }
            if (claim.Properties == null ||
                !claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidProperties(claim.Properties);
                throw new PasswordClaimInvalidException(Resources.HasPasswordClaimInvalidProperties);
            }
            string walletReference = claim.Properties[HasPasswordClaim.WalletReferenceProperty];
            string decipherKeyAsString = claim.Properties[HasPasswordClaim.KeyProperty];
            string expiresAsString = claim.Properties[HasPasswordClaim.ExpiryProperty];
            DateTime expires;
            // The expiry is validated before the wallet is contacted, so a claim with a malformed
            // expiry fails without a service call.
            if (!DateTime.TryParse(expiresAsString, out expires))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidExpiry(expiresAsString);
                throw new PasswordClaimInvalidException(ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(expiresAsString));
            }
            // Wallet and decryption failures from Proxy.GetPassword propagate to the caller
            // unchanged.
            return Proxy.GetPassword(walletReference, decipherKeyAsString, expires);
        }

        /// <summary>
        /// Deletes the wallet entry behind a True claim. The claim itself is left unchanged, so its
        /// properties still name the deleted entry.
        /// </summary>
        public static void DeletePassword(this Claim claim)
        {
            var tracer = ClaimsSpecializationsTracer.Tracer;
            //
            //	Ignore any empty claim
            //
            if (!claim.HasPassword())
            {
                tracer.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has no password...do nothing");
                return;
            }
            // Invalid or missing properties never throw here; they only produce verbose trace
            // output, so deleting a malformed claim has no effect.
            if (claim.Properties != null &&
                claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) &&
                claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) &&
                claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                //
                //	Try to get the Credential Wallet reference, and the decipher key.
                //
                string walletReference = claim.Properties[HasPasswordClaim.WalletReferenceProperty];
                string decipherKeyAsString = claim.Properties[HasPasswordClaim.KeyProperty];
                // Both values must be non-empty even though only the reference is sent to the
                // wallet; exceptions from Proxy.DeletePassword, such as a missing service, are not
                // caught.
                if (!String.IsNullOrEmpty(walletReference) && !String.IsNullOrEmpty(decipherKeyAsString))
                {
                    Proxy.DeletePassword(walletReference);
                    tracer.WriteVerbose("[HasPasswordClaim.DeletePassword] Password deleted.");
                } 
                else if (tracer.TraceVerbose)
                {
                    tracer.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has invalid properties, so do nothing;");
                    if(String.IsNullOrEmpty(walletReference))
                    {
                        tracer.WriteVerbose("\tWallet reference is empty");
                    }
                    if(String.IsNullOrEmpty(decipherKeyAsString))
                    {
                        tracer.WriteVerbose("\tDecipher key date is empty");
                    }
                }
            }
            else if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has invalid properties, so do nothing;");
                // The per-key detail is traced only when the dictionary has entries; null or empty
                // properties get a single line instead.
                if (claim.Properties != null && claim.Properties.Count > 0)
                {
                    if (!claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty))
                    {
                        tracer.WriteVerbose("\tClaim has no wallet reference property");
                    }
                    if (!claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty))
                    {
                        tracer.WriteVerbose("\tClaim has no decipher key property");
                    }
                    if (!claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
                    {
                        tracer.WriteVerbose("\tClaim has no expiry property");
                    }
                }
                else
                {
                    tracer.WriteError("\tClaim has no properties;");
                }
            }
        }

        public static List<Claim> HasPasswordClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // Returns what Claim.FindClaims yields for the has-password type over the principal's
            // claims; the principal must not be null.
            return Claim.FindClaims(claimsPrincipal.Claims, HasPasswordClaim.ClaimTypeName);
        }

        /// <summary>
        /// Gets a first Has Password claim instance from this principal.
        /// </summary>
        /// <param name="claimsPrincipal">
        /// This <see cref="IClaimsPrincipal"/>.
        /// </param>
        /// <returns>
        /// The first Has Password claim found in this claims principal, otherwise;
        /// null if there are no such claims present.
        /// </returns>
        public static Claim FirstHasPasswordClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Runs the same search as HasPasswordClaims and takes the first match.
            return Claim.FindClaims(claimsPrincipal.Claims, HasPasswordClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
