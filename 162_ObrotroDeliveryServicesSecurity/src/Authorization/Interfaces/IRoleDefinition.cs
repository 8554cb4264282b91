namespace Obrotro.DeliveryServices.Security.Authorization.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The role definition interface.
    /// </summary>
    public interface IRoleDefinition
    {
        #region Public Properties

        /// <summary>
        /// Gets the role name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the Windows Group Sid.
        /// </summary>
        string WindowsGroupSid { get; }

        /// <summary>
        /// Gets the list of Certificate thumbprints.
        /// </summary>
        IList<byte[]> CertificateThumbprints { get; }

        #endregion
    }
}
