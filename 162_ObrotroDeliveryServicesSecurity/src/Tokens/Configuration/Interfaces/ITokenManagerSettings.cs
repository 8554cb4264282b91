namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// This has all the settings necessary to build a token management module.
    /// 
    /// CredentialWallet can have certificates set. During startup we should gather these settings
    /// up, and connect service names with actual certificates or files.  This is translated here.
    /// </summary>
    public interface ITokenManagerSettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the list of Token Service settings. 
        /// </summary>
        IList<ITokenServiceSettings> TokenServiceSettings { get; }

        #endregion
    }
}
