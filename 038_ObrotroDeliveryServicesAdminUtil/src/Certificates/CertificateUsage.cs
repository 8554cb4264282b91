namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    /// <summary>
    /// Says what a certificate is used for: HTTPS on a site, signing as trusted issuer or relying
    /// party, or anything else.
    /// </summary>
    public enum CertificateUsage
    {
        /// <summary>
        /// Certificate installed onto a web/IIS site to enable HTTPS.
        /// </summary>
        WebSiteCertificate,

        /// <summary>
        /// Certificate used by DeliveryServices for message signing in non PKI communities
        /// while acting asa trusted issuer
        /// </summary>
        TrustedIssuerServiceCertificate,

        /// <summary>
        /// Certificate used by DeliveryServices for message signing in non PKI communities
        /// while acting as a relying party
        /// </summary>
        RelyingPartyServiceCertificate,
        Other
    }
}
