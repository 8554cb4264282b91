using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Contains the properties of an incoming Client Certificate and its information
    /// </summary>
    [Localizable(false)]
    public class HasClientCertificateClaim : Claim
    {
        /// <summary>
        /// Camino claim type name for the HasClientCertificateClaim
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.clientcertificate";
        /// <summary>
        /// Value type name for client certificate claim
        /// </summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>
        /// Subject property key name for client certificate claim
        /// </summary>
        public static readonly string SubjectProperty = "subject";

        /// <summary>
        /// Issuer property key name for client certificate claim
        /// </summary>
        public static readonly string IssuerProperty = "issuer";

        /// <summary>
        /// SerialNumber property key name for client certificate claim
        /// </summary>
        public static readonly string SerialNumberProperty = "serialnumber";

        /// <summary>
        /// KeySize property key name for client certificate claim
        /// </summary>
        public static readonly string KeySizeProperty = "keysize";

        /// <summary>
        /// ValidFrom property key name for client certificate claim
        /// </summary>
        public static readonly string ValidFromProperty = "validfrom";

        /// <summary>
        /// ValidUntil property key name for client certificate claim
        /// </summary>
        public static readonly string ValidUntilProperty = "validuntil";

        /// <summary>
        /// Constructs a <see cref="HasClientCertificateClaim"/> object
        /// </summary>
        /// <param name="subject">Subject representing this claim</param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        public HasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original) :
            base(subject, ClaimTypeName, bool.FalseString, ValueTypeName, issuer, original, null)
        {
        }

        /// <summary>
        /// Constructs a <see cref="HasClientCertificateClaim"/> object
        /// </summary>
        /// <param name="subject">Subject representing this claim</param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        /// <param name="props">extra properties</param>
        protected HasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, IDictionary<string, string> props)
                    : base(subject, ClaimTypeName, bool.TrueString, ValueTypeName, issuer, original, props)
        {
        }

        #region Static Methods

        /// <summary>
        /// Create claim instance.
        /// </summary>
        public static Claim CreateHasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, HttpClientCertificate certificate)
        {
            // Fetched up front because only the no-certificate path writes a trace.
            var tracer = ClaimsSpecializationsTracer.Tracer;

            // A missing, absent or invalid certificate all give the same claim, with value "False"
            // and no properties.
            if (certificate == null || !certificate.IsPresent || !certificate.IsValid)
            {
                // Checking the level first avoids building the format string when verbose tracing
                // is off.
                if (tracer.TraceVerbose)
                {
                    //No need to resource this
                    tracer.WriteVerbose(
                        string.Format(
                            "[HasClientCertificateClaim.CreateHasClientCertificateClaim] Create HasClientCertificateClaim for: {0} issued by: {1} with no client certificate",
                            (subject != null) ? subject.Name : "<unknown>", issuer));
                }
                return new HasClientCertificateClaim(subject, issuer, original);
            }

            // Invariant culture and round-trip "o" format in UTC keep the stored text parseable on
            // any server culture; the readers in HasClientCertificateClaimExtensions parse these
            // back.
            var props = new Dictionary<string, string>
                                {
                                    { SubjectProperty, certificate.Subject },
                                    { IssuerProperty, certificate.Issuer },
                                    { SerialNumberProperty, certificate.SerialNumber },
                                    { KeySizeProperty, certificate.KeySize.ToString(CultureInfo.InvariantCulture) },
                                    { ValidFromProperty, certificate.ValidFrom.ToUniversalTime().ToString("o") },
                                    { ValidUntilProperty, certificate.ValidUntil.ToUniversalTime().ToString("o") }
                                };
            return new HasClientCertificateClaim(subject, issuer, original, props);
        }

        /// <summary>
        /// Checks whether a claim is a client certificate claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True if a claim is a client certificate claim, false otherwise.</returns>
        public static bool IsHasClientCertificateClaim(Claim claim)
        {
            return (claim != null) && claim.IsClientCertificateClaim();
        }

        /// <summary>
        /// Determines whether the given claim has password certificate
        /// </summary>
        public static bool HasPassword(Claim claim)
        {
            // False for a null claim; other checks happen in the extension method.
            return claim != null && claim.HasPassword();
        }

        /// <summary>
        /// Retrieves the expiry of the password from the see claim
        /// </summary>
        public static DateTime GetExpiry(Claim claim)
        {
            // Unlike most readers here, a null claim throws rather than returning a default.
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            return claim.GetExpiry();
        }

        /// <summary>
        /// Retrieves the password for from the see claim
        /// </summary>
        public static string GetPassword(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException("claim");
            }

            return claim.GetPassword();
        }

        /// <summary>
        /// Clears the cached expiry on a see claim
        /// </summary>
        public static void DeletePassword(Claim claim)
        {
            // A null claim is ignored, unlike GetExpiry and GetPassword, which throw.
            if (claim == null)
            {
                return;
            }

            claim.DeletePassword();
        }

        #endregion
    }
}
