namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Holds the container of token services.
    /// </summary>
    public class TokenManagerBase : ITokenManager
    {
        /// <summary>
        /// Initializes a new instance of the TokenManagerBase class.
        /// </summary>
        /// <param name="services">The container for the active token services.</param>
        public TokenManagerBase(ITokenServices services)
        {
            // Not checked for null.
            this.Services = services;
        }

        /// <summary>
        /// Gets the container for the active token services.
        /// </summary>
        public ITokenServices Services { get; protected set; }
    }
}
