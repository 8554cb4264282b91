namespace Obrotro.DeliveryServices.Security.Messages.Extensions
{
    using System.Collections.Generic;

    /// <summary>
    /// The credential update container interface.
    /// </summary>
    public interface ICredentialUpdateContainer
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets a list of credential updates.
        /// </summary>
        List<CredentialUpdateInfo> CredentialUpdateList { get; set; }

        #endregion
    }
}
