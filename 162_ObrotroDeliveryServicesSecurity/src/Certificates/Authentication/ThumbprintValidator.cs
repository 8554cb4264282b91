/*
 * Accepts or rejects an X.509 certificate by checking its thumbprint against a fixed set supplied
 * at construction. The set is built once with case-insensitive ordinal comparison. A null input
 * gives an empty set, so every certificate then fails. Validate throws
 * SecurityTokenValidationException on a miss and otherwise returns normally, tracing the success
 * only when verbose tracing is enabled.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Certificates.Authentication
{
    /// <summary>
    /// Validates the client certificate thumbprint.
    /// </summary>
    public class ThumbprintValidator : X509CertificateValidator
    {
        private static readonly Tracer tracer = Trace.Tracer;

        private readonly HashSet<string> allowedThumbprints;

        /// <summary>
        /// Represents the <see cref="ThumbprintValidator"/> class.
        /// </summary>
        /// <param name="thumbprints">The thumbprints of the certificates that are accepted.</param>
        public ThumbprintValidator(IEnumerable<string> thumbprints)
        {
            if (thumbprints == null)
            {
                tracer.WriteWarning("[ThumbprintValidator] No thumbprints were supplied, validation will always fail");
                this.allowedThumbprints = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                // The HashSet drops duplicate thumbprints, and the comparer makes "ab12" and
                // "AB12" the same entry.
                this.allowedThumbprints = new HashSet<string>(thumbprints,  StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Validated certificate of type <see cref="X509Certificate2"/>.
        /// </summary>
        /// <param name="certificate">Certifictae to validate.</param>
        public override void Validate(X509Certificate2 certificate)
        {
            // An empty thumbprint is rejected before the lookup, even if the configured set
            // happens to contain an empty string.
            if (string.IsNullOrEmpty(certificate.Thumbprint) || !this.allowedThumbprints.Contains(certificate.Thumbprint))
            {
                tracer.WriteWarning("Certificate: {0} was not validated", certificate.Thumbprint);
                throw new SecurityTokenValidationException(Resources.CertificateCredentialsNotSufficient);
            }

            // Checking the flag first skips building the message when verbose tracing is off.
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("Certificate Authentication: {0} was authenticated", certificate.Thumbprint);
            }
        }
    }
}
