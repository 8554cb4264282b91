namespace Obrotro.Web.Proxy.Filters {
    using Obrotro.DeliveryServices.Security.Messages;

    /// <summary>
    /// Interface used by the AuthToken attribute to get the auth token
    /// through the object that implements the interface.
    /// </summary>
    public interface IAuthTokenProvider {
        /// <summary>
        /// Method defined by interface to get the token.
        /// </summary>
        RequestTokenResponse GetAuthToken();
    }
}
