namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using Security.Certificates.Interfaces;
    using Security.Claims.Interfaces;
    using Security.Tokens.Interfaces;

    /// <summary>
    /// The token service factory interface.
    /// </summary>
    public interface ITokenServiceFactory
    {
        #region Public Methods and Operators

        /// <summary>
        /// Create the token service.
        /// </summary>
        /// <param name="tokenServiceSetting">
        /// The token service setting.
        /// </param>
        /// <param name="certificateManager">
        /// The certificate manager.
        /// </param>
        /// <param name="claimsPrincipalFactory">
        /// The claims principal factory.
        /// </param>
        /// <returns>
        /// The ITokenService.
        /// </returns>
        ITokenService CreateTokenService(
            ITokenServiceSettings tokenServiceSetting, 
            ICertificateManager certificateManager, 
            IClaimsPrincipalFactory claimsPrincipalFactory);

        #endregion
    }
}
