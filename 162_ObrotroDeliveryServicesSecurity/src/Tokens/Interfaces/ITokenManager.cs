namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    /// <summary>
    /// This is the main runtime object to handle token inspection and deserialization.
    /// </summary>
    /// <remarks>
    /// Within each IToken there will be a URI to the token service for this service to connect to. 
    /// </remarks>
    public interface ITokenManager
    {
        #region Public Properties

        /// <summary>
        /// Gets the token services.
        /// </summary>
        ITokenServices Services { get; }

        #endregion
    }
}
