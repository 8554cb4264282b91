namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// This represents the constructor settings for the trusted issuers collection. 
    /// </summary>
    /// <remarks>
    /// Each trusted issuer has their own settings, so we also have special properties
    /// to keep track of a 'default' or 'current' certificate directory.
    /// </remarks>
    public interface ITrustedIssuersSettings : IList<ITrustedIssuerSettings>
    {
        #region Public Properties

        /// <summary>
        /// Gets the decipher Id.
        /// </summary>
        string DecipherId { get; }
        #endregion
    }
}
