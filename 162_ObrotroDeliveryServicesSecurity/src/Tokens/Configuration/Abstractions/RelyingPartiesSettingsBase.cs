namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

    /// <summary>
    /// A list of per-party settings, plus the signing id and lifetimes shared by the group.
    /// </summary>
    public class RelyingPartiesSettingsBase : List<IRelyingPartySettings>, IRelyingPartiesSettings
    {
        /// <summary>
        /// Gets the index of the signing ID.
        /// </summary>
        public string SigningId { get; set; }

        /// <summary>
        /// Gets the default relying parties issued token lifetime.
        /// </summary>
        public TimeSpan DefaultLifetime { get; set; }

        /// <summary>
        /// Gets the maximum relying parties issued token lifetime.
        /// </summary>
        public TimeSpan MaxLifetime { get; set; }
    }
}
