namespace Obrotro.Web.Proxy.Filters {
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServicesClients.Utilities;

    /// <summary>
    /// This interface represents an object capable of providing a service token or a challenge to the client to obtain
    /// one.
    /// </summary>
    public interface IServiceTokenProvider {
        /// <summary>
        /// Get an access token. If an access token is unobtainable due to the client being unauthenticated then
        /// challenge.
        /// </summary>
        /// <param name="token">An access token.</param>
        /// <param name="challenge">A challenge to the client to authenticate.</param>
        void GetServiceTokenOrChallenge(out RequestTokenResponse token, out ObneZoChallenge challenge);
    }
}
