namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    public enum InvalidCertificateReason
    {
        /// <summary>
        /// Used when no more specific reason applies. CertificateExpired is reported separately as
        /// a warning.
        /// </summary>
        Other,
        /// <summary>
        /// This is the equivalent of SecureChannelFailure
        /// </summary>
        FailedCertificateChainVerification,
        CertificateExpired,
        CertificateNotYetValid,
        /// <summary>
        /// Private key does not have generic read access
        /// </summary>
        NoAccessToPrivateKey,
        KeySizeTooSmall
    }
}
