/*
 * Turns the signing configuration section into a signer. An absent or disabled section yields a
 * signer that does nothing. Otherwise the checks run in a fixed order: certificate id present,
 * hash algorithm present and known, certificate found, then certificate fit for signing. Each
 * failure is written to the event log and the trace, then thrown as ConfigurationErrorsException,
 * so a bad configuration stops creation instead of silently producing unsigned files.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    [CLSCompliant(false)]
    public class IcaFileSigningConfigurationParser
    {
        /// <summary>
        /// Section path used by the constructor that takes only a certificate manager.
        /// </summary>
        public static readonly string DefaultIcaFileSigningSectionName = @"obrotro.deliveryservices/icaFileSigning";

        private static readonly Tracer tracer = IcaFileSigningTraceHelper.Tracer;

        /// <summary>
        /// When a certificate has both usage extensions, either of these enhanced usages is
        /// accepted, provided digital signature is also allowed.
        /// </summary>
        private const string CodeSigningOid = "1.3.6.1.5.5.7.3.3";
        private const string ServerAuthenticationOid = "1.3.6.1.5.5.7.3.1";

        private readonly string icaFileSigningSectionName;
        /// <summary>
        /// Resolves the configured certificate id to a certificate.
        /// </summary>
        private readonly ICertificateManager certificateManager;

        public IcaFileSigningConfigurationParser(ICertificateManager certificateManager)
            : this(DefaultIcaFileSigningSectionName, certificateManager)
        {
        }

        public IcaFileSigningConfigurationParser(string icaFileSigningSectionName, ICertificateManager certificateManager)
        {
            this.icaFileSigningSectionName = icaFileSigningSectionName;
            this.certificateManager = certificateManager;
        }

        public IIcaFileSigner CreateIcaFileSigner()
        {
            var icaFileSigningSection = ConfigurationUtil.GetSection(icaFileSigningSectionName) as IcaFileSigningConfigurationSection;

            // A missing section, or a section of another type (the as cast then yields null),
            // turns signing off without any error.
            if (icaFileSigningSection == null || !icaFileSigningSection.Enabled)
            {
                return new NullIcaFileSigner();
            }

            // Every failure below uses the same localised message for the event log, the trace and
            // the exception.
            if (string.IsNullOrEmpty(icaFileSigningSection.CertificateId))
            {
                IcaFileSigningLogger.LogCertificateIdIsNullOrEmptyError();
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
            }

            if (string.IsNullOrEmpty(icaFileSigningSection.HashAlgorithm))
            {
                IcaFileSigningLogger.LogHashAlgorithmIsNullOrEmptyError();
                tracer.WriteError(IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
            }

            // Lowercased before validation, so "SHA256" and "sha256" both reach the signer as
            // "sha256".
            string icaFileHashAlgorithmName = icaFileSigningSection.HashAlgorithm.ToLower();

            // The algorithm is checked before the certificate is looked up, so a bad algorithm
            // name is reported even when the certificate id is also wrong.
            if (!IsValidHashAlgorithmName(icaFileHashAlgorithmName))
            {
                IcaFileSigningLogger.LogHashAlgorithmIsInvalidError(icaFileHashAlgorithmName);
                tracer.WriteError(IcaFileSigningLocaliser.HashAlgorithmIsInvalid(icaFileHashAlgorithmName));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.HashAlgorithmIsInvalid(icaFileHashAlgorithmName));
            }

            // The returned flag is not read; only a null certificate afterwards is treated as an
            // unknown id.
            certificateManager.TryGetValue(icaFileSigningSection.CertificateId, out var icaFileCertificate);

            if (icaFileCertificate == null)
            {
                IcaFileSigningLogger.LogCertificateIdIsInvalidError(icaFileSigningSection.CertificateId);                
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIdIsInvalid(icaFileSigningSection.CertificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIdIsInvalid(icaFileSigningSection.CertificateId));
            }

            // Runs before the signer is built, so no signer is created with a certificate that
            // fails these checks.
            ValidateCertificateForSigning(icaFileSigningSection.CertificateId, icaFileCertificate);

            return new IcaFileSigner(icaFileCertificate, icaFileHashAlgorithmName);
        }

        /// <summary>
        /// Accepts a name only if it both creates a hash algorithm and maps to an OID.
        /// </summary>
        private static bool IsValidHashAlgorithmName(string hashAlgorithmName)
        {
            System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
            try
            {
                // Create returns null for unknown names, and any exception is swallowed; either
                // case makes the name invalid.
                hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create(hashAlgorithmName);
            }
            catch (Exception)
            {
            }

            // The OID mapping has to succeed as well, because IcaFileSigner turns the same name
            // into the digest Oid.
            return (hashAlgorithm != null && System.Security.Cryptography.CryptoConfig.MapNameToOID(hashAlgorithmName) != null);
        }

        private static void ValidateCertificateForSigning(string certificateId, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            // Signing needs the private key. Without this check, every Sign call would fail and
            // fall back to unsigned text.
            if (!certificate.HasPrivateKey)
            {
                IcaFileSigningLogger.LogNoPrivateKeyFoundForCertificateError(certificateId);
                tracer.WriteError(IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
            }

            // Both bounds are converted to UTC before being compared with SystemTime.Now, and both
            // ends are exclusive. A certificate that is not yet valid gets the same expired error.
            if (!(SystemTime.Now > certificate.NotBefore.ToUniversalTime() && certificate.NotAfter.ToUniversalTime() > SystemTime.Now))
            {
                IcaFileSigningLogger.LogCertificateIsExpiredError(certificateId);
                tracer.WriteError(IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
                throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
            }

            bool hasKeyUsageExtension = false;

            bool keyUsagesContainsDigitalSigning = false;

            bool hasEnhancedKeyUsageExtension = false;

            bool enhancedKeyUsagesContainsCodeSigning = false;

            bool enhancedKeyUsagesContainsServerAuthentication = false;

            // Extensions are recognised by their OID friendly name. The flags gather what was
            // seen, and the decision is made once the loop is done.
            foreach (var extension in certificate.Extensions)
            {
                if (extension.Oid.FriendlyName == "Key Usage")
                {
                    hasKeyUsageExtension = true;

                    var keyUsagesExtension = (System.Security.Cryptography.X509Certificates.X509KeyUsageExtension)extension;

                    // Only the DigitalSignature bit matters; other key usage bits neither help nor
                    // hurt.
                    if ((keyUsagesExtension.KeyUsages & System.Security.Cryptography.X509Certificates.X509KeyUsageFlags.DigitalSignature) != 0)
                    {
                        keyUsagesContainsDigitalSigning = true;
                    }
                }

                if (extension.Oid.FriendlyName == "Enhanced Key Usage")
                {
                    hasEnhancedKeyUsageExtension = true;

                    var enhancedKeyUsagesExtension = (System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension)extension;

                    var enhancedKeyUsages = enhancedKeyUsagesExtension.EnhancedKeyUsages;

                    // Scanning continues after a match, so the order of usages in the list makes
                    // no difference.
                    foreach (var enhancedKeyUsage in enhancedKeyUsages)
                    {
                        if (enhancedKeyUsage.Value == CodeSigningOid)
                        {
                            enhancedKeyUsagesContainsCodeSigning = true;
                        }
                        else if (enhancedKeyUsage.Value == ServerAuthenticationOid)
                        {
                            enhancedKeyUsagesContainsServerAuthentication = true;
                        }
                    }
                }
            }

            // A certificate with neither extension has no usage limits and is accepted.
            if (!hasKeyUsageExtension && !hasEnhancedKeyUsageExtension)
            {
                return;
            }
            // With key usage alone, DigitalSignature is enough.
            if (hasKeyUsageExtension && !hasEnhancedKeyUsageExtension)
            {
                if (keyUsagesContainsDigitalSigning)
                {
                    return;
                }
            }
            // With both extensions, DigitalSignature plus code signing or server authentication is
            // required.
            if (hasKeyUsageExtension && hasEnhancedKeyUsageExtension)
            {
                if (keyUsagesContainsDigitalSigning && (enhancedKeyUsagesContainsCodeSigning || enhancedKeyUsagesContainsServerAuthentication))
                {
                    return;
                }
            }

            // Reached for every other combination. Example: a certificate with an enhanced usage
            // of code signing but no key usage extension matches none of the cases above and is
            // rejected.
            IcaFileSigningLogger.LogCertificateCannotBeUsedForSigningError(certificateId);
            tracer.WriteError(IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
            throw new ConfigurationErrorsException(IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
        }
    }
}
