namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System;

    /// <summary>
    /// Represents a relying party element in the TokenManagementModule configuration.
    /// </summary>
    public interface IRelyingPartySettings
    {
        #region Public Properties

        /// <summary>
        /// Gets the relying party Id.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the encipher Id.
        /// </summary>
        string EncipherId { get; }

        /// <summary>
        /// Gets the default lifetime of token for this user.
        /// </summary>
        TimeSpan DefaultLifetime { get; }

        /// <summary>
        /// Gets the max lifetime of tokens for this user.
        /// </summary>
        TimeSpan MaxLifetime { get; }

        #endregion
    }
}
