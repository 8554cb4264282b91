namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    /// <summary>
    /// Exception that is thrown when the asigned cluster member thumbprint value is not a valid certificate
    /// </summary>
    [Serializable]
    public class ClusterMemberCertificateNotFound : Exception
    {
        /// <summary>
        /// Identifier used to retrieve the thumbprint from within the exception data collection 
        /// </summary>
        private const string CertThumbKey = "CertificateThumbprint";

        /// <summary>
        /// Gets or sets the thumbprint of the invalid cluster member
        /// </summary>
        public string CertificateThumbprint
        {
            get
            {
                // The value lives in the exception's Data dictionary, so it travels with the
                // exception; the "as" cast gives null when the entry is missing or is not a
                // string.
                var thumbprint = Data[CertThumbKey] as string;
                return thumbprint;
            }

            set
            {
                // Assigning null stores a null entry under the key rather than removing it, and
                // the getter then returns null.
                Data[CertThumbKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        public ClusterMemberCertificateNotFound()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the cluster member</param>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberCertificateNotFound(string thumbprint, string message, Exception innerException)
            : base(message, innerException)
        {
            // Set after the base constructor so the thumbprint lands in Data alongside the message
            // and inner exception.
            CertificateThumbprint = thumbprint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the cluster member</param>
        /// <param name="message">Exception message</param>
        public ClusterMemberCertificateNotFound(string thumbprint, string message)
            : base(message)
        {
            // The thumbprint is stored through the property so every constructor keeps it under
            // the same Data key.
            CertificateThumbprint = thumbprint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ClusterMemberCertificateNotFound(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception that occurred</param>
        public ClusterMemberCertificateNotFound(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
