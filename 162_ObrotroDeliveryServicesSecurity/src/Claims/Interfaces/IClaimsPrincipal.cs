namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    using System.Collections.ObjectModel;
    using System.Security.Principal;

    /// <summary>
    /// Represents a generic claims principal to pass down to services.
    /// </summary>
    public interface IClaimsPrincipal : IIdentity
    {
        #region Public Properties

        /// <summary>
        /// Gets the list of claims in readonly form.
        /// </summary>
        ReadOnlyCollection<Claim> Claims { get; }

        /// <summary>
        /// Gets the Xml form of this object.
        /// </summary>
        /// <remarks>
        /// Typically the Xml form will be serialized in a token.
        /// </remarks>
        string Xml { get; }

        #endregion
    }
}
