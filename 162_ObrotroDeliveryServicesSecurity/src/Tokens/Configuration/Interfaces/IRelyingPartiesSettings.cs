namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the settings to be passed into 
    /// the Relying Parties collection on construction.
    /// 
    /// Please see there for details on usage.
    /// </summary>
    public interface IRelyingPartiesSettings : IList<IRelyingPartySettings>
    {
        #region Public Properties

        /// <summary>
        /// Gets the signing Id.
        /// </summary>
        string SigningId { get; }

        /// <summary>
        /// Gets the default lifetime of relying party tokens.
        /// </summary>
        TimeSpan DefaultLifetime { get; }

        /// <summary>
        /// Gets the maximum lifetime of relying party tokens.
        /// </summary>
        TimeSpan MaxLifetime { get; }
        #endregion
    }
}
