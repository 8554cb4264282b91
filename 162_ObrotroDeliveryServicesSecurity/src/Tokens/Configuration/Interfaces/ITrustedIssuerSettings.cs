namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    /// <summary>
    /// This represents a trusted issuer setting element in the TokenManagement configuration.
    /// </summary>
    public interface ITrustedIssuerSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the identity provider Id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the Url of the identity provider's web site.
        /// </summary>
        string Location { get; }

        /// <summary>
        /// Gets the Verify certificate's Id.
        /// </summary>
        string VerifyId { get; }
        #endregion
    }
}
