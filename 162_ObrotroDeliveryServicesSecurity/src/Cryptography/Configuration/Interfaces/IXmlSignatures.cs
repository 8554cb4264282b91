namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Cryptography.Signature;

    /// <summary>
    /// The Xml signatures interface.
    /// </summary>
    public interface IXmlSignatures : IDictionary<string, IXmlSignature>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Gets the Xml signature based on the public key
        /// and algorithm supplied of the certificate given.
        /// </summary>
        /// <param name="certificate">
        /// The certificate.
        /// </param>
        /// <returns>
        /// The IXmlSignature.
        /// </returns>
        IXmlSignature GetSignature(X509Certificate2 certificate);

        #endregion
    }
}
