namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Token service base class.
    /// </summary>
    public abstract class TokenServicesBase : Dictionary<string, ITokenService>, ITokenServices
    {
        /// <summary>
        /// Starts with an empty collection. Only this constructor sets ClaimsPrincipalFactory.
        /// </summary>
        public TokenServicesBase(ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            this.CertificateManager = certificateManager;
            this.ClaimsPrincipalFactory = claimsPrincipalFactory;
        }

        /// <summary>
        /// Initializes a new instance of the TokenServicesBase class.
        /// </summary>
        /// <param name="tokenServices">Collection of token services.</param>
        /// <param name="certificateManager">Certificate manager.</param>
        public TokenServicesBase(IDictionary<string, ITokenService> tokenServices, ICertificateManager certificateManager) : base(tokenServices)
        {
            // ClaimsPrincipalFactory stays null when this constructor is used.
            this.CertificateManager = certificateManager;
        }

        /// <summary>
        /// Gets a reference to the certificate manager.
        /// </summary>
        public ICertificateManager CertificateManager { get; protected set; }
        
        /// <summary>
        /// Gets a reference to the claims principal factory.
        /// </summary>
        public IClaimsPrincipalFactory ClaimsPrincipalFactory { get; protected set; }

        public abstract ITokenService ServiceForToken(string serializedToken);
    }
}
