namespace Obrotro.DeliveryServices.Security.Authorization.Interfaces
{
    using System.Collections.Generic;
    using System.IdentityModel.Claims;

    /// <summary>
    /// The authorization manager interface.
    /// </summary>
    public interface IAuthorizationManager
    {
        #region Public Properties

        /// <summary>
        /// Gets the role definitions with respect to the current claims.
        /// </summary>
        IList<IRoleDefinition> Roles { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The role demand method.
        /// </summary>
        /// <param name="roleName">
        /// The role identifier.
        /// </param>
        /// <param name="claimSets">
        /// The current claims.
        /// </param>
        void DemandRole(string roleName, IEnumerable<ClaimSet> claimSets);

        #endregion
    }
}
