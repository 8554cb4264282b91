namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Principal;

    /// <summary>
    /// Provides a mechanism to create claims principals.
    /// </summary>
    public interface IClaimsPrincipalFactory
    {
        #region Public Methods

        /// <summary>
        /// Creates a new principal with the indicated identity and claims.
        /// </summary>
        /// <param name="identity">
        /// The identity
        /// </param>
        /// <param name="claims">
        /// The claims.
        /// </param>
        /// <returns>
        /// A new IClaimsPrincipal.
        /// </returns>
        IClaimsPrincipal CreatePrincipal(IIdentity identity, IEnumerable<Claim> claims);

        /// <summary>
        /// Gets a new principal from XML serialized form.
        /// </summary>
        /// <param name="xml">
        /// The xml.
        /// </param>
        /// <returns>
        /// A new IClaimsPrincipal.
        /// </returns>
        IClaimsPrincipal CreatePrincipal(string xml);

        /// <summary>
        /// Create a new principal with the indicated existing principal and the added claims.
        /// </summary>
        /// <param name="principal">
        /// The principal.
        /// </param>
        /// <param name="claims">
        /// The claims.
        /// </param>
        /// <returns>
        /// A new IClaimsPrincipal.
        /// </returns>
        IClaimsPrincipal BindToPrincipal(IClaimsPrincipal principal, IEnumerable<Claim> claims);
        #endregion
    }
}
