namespace Obrotro.DeliveryServices.Admin.Utils.Certificates
{
    /// <summary>
    /// Interface for an object representing the status of an X.509 certificate
    /// </summary>
    public interface ICertificateStatus
    {
        /// <summary>
        /// Flags for showing a certificate's state in lists of services.
        /// </summary>
        string FriendlyName { get; }
        bool IsCertificateInvalid { get; }
        bool IsCertificateExpired { get; }
        bool IsCertificateAboutToExpire { get; }
        string ExpirationDateString { get; }
        string SecurityKeysString { get; }
    }
}
