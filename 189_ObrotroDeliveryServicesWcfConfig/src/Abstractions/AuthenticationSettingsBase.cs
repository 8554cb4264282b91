using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Base implementation of an authentication settings interface.
    /// </summary>
    public class AuthenticationSettingsBase : IAuthenticationSettings
    {
        #region IAuthenticationSettings Implementation

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public AuthenticationMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the server certificate.
        /// </summary>
        /// <value>The server certificate.</value>
        public X509Certificate2 ServerCertificate { get; set; }

        /// <summary>
        /// Gets or sets the thumbprints of client certificates to which the authentication mode is 
        /// limited.
        /// </summary>
        /// <value>The certificate thumbprints.</value>
        public IList<string> CertificateThumbprints { get; set; }

        #endregion
    }
}
