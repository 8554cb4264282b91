namespace Obrotro.DeliveryServices.Security.Certificates.Interfaces
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Represents access to the Certificate Store.
    /// </summary>
    public interface ICertificateStore
    {
        #region Public Properties

        /// <summary>
        /// Gets the store itself.
        /// </summary>
        X509Store Store { get; }

        /// <summary>
        /// Gets the current list of certificates in the store.
        /// </summary>
        /// <remarks>
        /// This will query and parse the certificates on demand, so may take some time
        /// to support this property. Only query once per use of this type. Otherwise considerably
        /// high CPU utilization can result.
        /// </remarks>
        ReadOnlyCollection<X509Certificate2> Certificates { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Adds a certificate to the store.
        /// </summary>
        /// <param name="certificate">
        /// The X509 Certificate being added.
        /// </param>
        void AddCertificate(X509Certificate2 certificate);

        /// <summary>
        /// Gets a certificate(s) based on the given thumbprint.
        /// </summary>
        /// <param name="thumbprint">
        /// The certificate thumbprint.
        /// </param>
        /// <returns>
        /// A list of certificates.
        /// </returns>
        IList<X509Certificate2> GetCertificate(string thumbprint);

        /// <summary>
        /// Removes a certificate from the store.
        /// </summary>
        /// <param name="toBeRemoved">
        /// The X509 Certificate being removed.
        /// </param>
        void RemoveCertificate(X509Certificate2 toBeRemoved);

        /// <summary>
        /// Removes all certificates from the store.
        /// </summary>
        void RemoveAllCertificates();

        #endregion
    }
}
