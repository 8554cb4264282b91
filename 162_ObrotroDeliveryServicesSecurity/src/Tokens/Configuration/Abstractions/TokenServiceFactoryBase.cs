/*
 * Turns one token service's settings into a live token service. Relying parties and trusted
 * issuers are built from certificates looked up by id in the certificate manager. The results go
 * to the subclass's CreateService together with the id, the display name, the audiences and the
 * claims principal factory. Certificate ids, keys, lifetimes and issuer locations are checked
 * along the way, and a bad value stops creation with a ConfigurationErrorsException. All relying
 * parties share one signing certificate and signature. All trusted issuers share one decipher
 * certificate, and each issuer has its own verify certificate.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Properties;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Makes a token service from its settings: the relying parties with the certificates that
    /// sign and encipher their tokens, the trusted issuers with the certificates that verify and
    /// decipher theirs, and the allowed audiences. The certificates are the certificate manager's
    /// by id; the signature algorithm goes with the certificate.
    /// </summary>
    public abstract class TokenServiceFactoryBase : ITokenServiceFactory
    {
        /// <summary>
        /// Subclass hook that builds the concrete service once every part has been resolved and
        /// checked. It is called only from CreateTokenService.
        /// </summary>
        protected abstract ITokenService CreateService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsPrincipalFactory);

        /// <summary>
        /// A null settings object or certificate manager throws ArgumentNullException. The claims
        /// principal factory is passed on as given.
        /// </summary>
        public ITokenService CreateTokenService(ITokenServiceSettings tokenServiceSetting, ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            if (tokenServiceSetting == null)
            {
                throw new ArgumentNullException("tokenServiceSetting");
            }

            if (certificateManager == null)
            {
                throw new ArgumentNullException("certificateManager");
            }

            // Arguments are evaluated left to right, so a bad relying party setting is reported
            // before a bad issuer setting. Missing audience settings become an empty list, never
            // null.
            return this.CreateService(
                tokenServiceSetting.Id,
                tokenServiceSetting.DisplayName,
                CreateRelyingParties(tokenServiceSetting.RelyingPartySettings, certificateManager),
                CreateTrustedIssuers(tokenServiceSetting.TrustedIssuerSettings, certificateManager),
                tokenServiceSetting.AllowedAudienceSettings ?? new List<Uri>(),
                claimsPrincipalFactory);
        }

        /// <summary>
        /// Needs a signing certificate with a private key, because every relying party's tokens are
        /// signed with it.
        /// </summary>
        private static IRelyingParties CreateRelyingParties(IRelyingPartiesSettings settings, ICertificateManager certificateManager)
        {
            var signing = GetCertificate(certificateManager, settings.SigningId);
            if (!signing.HasPrivateKey)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSigningCertificateFormat, signing.Issuer, signing.Thumbprint));
            }

            // The signature algorithm is chosen once from the signing certificate and shared by
            // every relying party.
            var signature = certificateManager.CryptographicSettings.XmlSignatureAlgorithms.GetSignature(signing);
            // The section-wide lifetimes must be positive themselves, even when every party sets
            // its own.
            var relyingParties = new RelyingPartiesBase(signing, Positive(settings.DefaultLifetime), Positive(settings.MaxLifetime));
            foreach (var party in settings)
            {
                // Enciphering a party's tokens needs only its certificate's public key.
                var encipher = GetCertificate(certificateManager, party.EncipherId);
                if (encipher.PublicKey == null)
                {
                    throw new ConfigurationErrorsException(string.Format(Resources.InvalidEncipherCertificateFormat, encipher.Issuer, encipher.Thumbprint));
                }

                // A lifetime the relying party leaves unset (negative) is the relying parties' one.
                var defaultLifetime = Positive(party.DefaultLifetime < TimeSpan.Zero ? settings.DefaultLifetime : party.DefaultLifetime);
                // Positive then rejects the chosen value if it is zero or below. For example, a
                // party maxLifetime of -00:01:00 with a section value of 1.00:00:00 yields one
                // day, while a party value of 00:00:00 throws.
                var maxLifetime = Positive(party.MaxLifetime < TimeSpan.Zero ? settings.MaxLifetime : party.MaxLifetime);
                relyingParties.Add(party.Id, new RelyingPartyBase(party.Id, encipher, signing, signature, defaultLifetime, maxLifetime));
            }

            return relyingParties;
        }

        /// <summary>
        /// Counterpart of CreateRelyingParties for incoming tokens. One decipher certificate with a
        /// private key serves all issuers. Each issuer adds a verify certificate with a public key
        /// and an absolute location.
        /// </summary>
        private static ITrustedIssuers CreateTrustedIssuers(ITrustedIssuersSettings settings, ICertificateManager certificateManager)
        {
            var decipher = GetCertificate(certificateManager, settings.DecipherId);
            if (!decipher.HasPrivateKey)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidDecipherCertificateFormat, decipher.Issuer, decipher.Thumbprint));
            }

            var trustedIssuers = new TrustedIssuersBase(decipher);
            foreach (var issuer in settings)
            {
                var verify = GetCertificate(certificateManager, issuer.VerifyId);
                if (verify.PublicKey == null)
                {
                    throw new ConfigurationErrorsException(string.Format(Resources.InvalidVerifyCertificateFormat, verify.Issuer, verify.Thumbprint));
                }

                Uri location;
                // The location must parse as an absolute URI, so a relative path such as /issuer
                // fails here.
                if (!Uri.TryCreate(issuer.Location, UriKind.Absolute, out location))
                {
                    throw new ConfigurationErrorsException(Resources.AudienceMustBeWellFormedUrlError);
                }

                // Unlike the relying parties, each issuer gets its own signature algorithm, taken
                // from its verify certificate.
                var signature = certificateManager.CryptographicSettings.XmlSignatureAlgorithms.GetSignature(verify);
                trustedIssuers.Add(issuer.Id, new TrustedIssuerBase(issuer.Id, decipher, verify, signature, location));
            }

            return trustedIssuers;
        }

        /// <summary>
        /// Resolves a certificate id through the certificate manager. A null or empty id, an
        /// unknown id and a null entry all throw, with the id in the message.
        /// </summary>
        private static X509Certificate2 GetCertificate(ICertificateManager certificateManager, string id)
        {
            X509Certificate2 certificate;
            if (string.IsNullOrEmpty(id) || !certificateManager.TryGetValue(id, out certificate) || certificate == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.CertificateNotFoundFormat, id));
            }

            return certificate;
        }

        /// <summary>
        /// Returns the lifetime unchanged when it is above zero. Zero or a negative value throws,
        /// so TimeSpan.Zero is never accepted.
        /// </summary>
        private static TimeSpan Positive(TimeSpan lifetime)
        {
            if (lifetime <= TimeSpan.Zero)
            {
                throw new ConfigurationErrorsException(Resources.CertificateLifetimeMustBePositive);
            }

            return lifetime;
        }
    }
}
