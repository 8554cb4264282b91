/*
 * Defines the claim that records whether a principal's password is held in the credential wallet.
 * The value is True or False, and a True claim carries the wallet reference, key and expiry as
 * properties. CreateHasPasswordClaim chooses between the two forms and stores the password through
 * Proxy. The static helpers guard against a null claim, then defer to the extension methods.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// <summary>
    /// A claim that indicates whether a password is held in the Credential Wallet.
    /// </summary>
    [Localizable(false)]
    public class HasPasswordClaim : Claim
    {
        public new const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.hasPassword";
        public static readonly string ValueTypeName = "string";
        /// <summary>
        /// These three keys are written by Proxy.StorePassword and read back by the extension
        /// methods, so both sides must use the same names.
        /// </summary>
        public static readonly string WalletReferenceProperty = "reference";
        public static readonly string KeyProperty = "key";
        public static readonly string ExpiryProperty = "expires";

        /// <summary>
        /// Public form with value False and no properties, for a principal without a password.
        /// </summary>
        public HasPasswordClaim(IClaimsPrincipal subject, string issuer, string original)
            : base(subject, ClaimTypeName, Boolean.FalseString, ValueTypeName, issuer, original, null)
        { }

        /// <summary>
        /// Protected form with value True; CreateHasPasswordClaim uses it with the properties
        /// returned by Proxy.StorePassword.
        /// </summary>
        protected HasPasswordClaim(IClaimsPrincipal subject,
                                   string issuer,
                                   string original,
                                   IDictionary<string, string> props)
            : base(subject, ClaimTypeName, Boolean.TrueString, ValueTypeName, issuer, original, props)
        { }

        public static Claim CreateHasPasswordClaim(IClaimsPrincipal subject,
            string issuer,
            string original,
            string password,
            TimeSpan lifetime)
        {
            var tracer = ClaimsSpecializationsTracer.Tracer;
            // A null password gives a False claim without touching the wallet; an empty string
            // still goes through Proxy.StorePassword.
            if (password == null)
            {
                if (tracer.TraceVerbose)
                {
                    tracer.WriteVerbose(String.Format("[HasPasswordClaim.CreateHasPasswordClaim] Create HasPasswordClaim for: {0} issued by: {1} with no password",
                        subject != null ? subject.Name : "<unknown>", issuer));
                }
                return new HasPasswordClaim(subject, issuer, original);
            }
            //
            //	Store the password in the Credential Wallet
            //
            Dictionary<string, string> props = Proxy.StorePassword(password, lifetime);
            // Null or empty properties mean storage failed, so this logs and throws a plain
            // Exception instead of building a True claim without wallet data.
            if (props != null && props.Count > 0)
            {
                return new HasPasswordClaim(subject, issuer, original, props);
            }
            ClaimsSpecializationsLogger.FailedToStorePassword();
            throw new Exception(Resources.FailedToStorePassword);
        }

        /// <summary>
        /// Null claims answer false here and in HasPassword, while GetExpiry and GetPassword throw
        /// ArgumentNullException and DeletePassword returns without action.
        /// </summary>
        public static bool IsHasPasswordClaim(Claim claim)
        {
            return claim != null && claim.IsHasPasswordClaim();
        }

        public static bool HasPassword(Claim claim)
        {
            return claim != null && claim.HasPassword();
        }

        public static DateTime GetExpiry(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }
            return claim.GetExpiry();
        }

        public static string GetPassword(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }
            return claim.GetPassword();
        }

        public static void DeletePassword(Claim claim)
        {
            if (claim == null)
            {
                return;
            }
            claim.DeletePassword();
        }
    }
}
