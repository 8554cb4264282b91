/*
 * Declares the contracts for AG authentication: an authenticator that takes token request
 * parameters and authenticates an HTTP request, a holder for one, and a factory that creates one.
 */
using System;
using System.Web;

namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    public enum AGAuthenticationResultState
    {
        TokenResponseReceived,
        ChallengeReceived,

        // The names the web proxy's authentication controller reads for the same outcomes.
        Allow = TokenResponseReceived,
        Challenge = ChallengeReceived
    }

    public interface IAGAuthenticator
    {
        void SetTokenRequestParameters(string serviceURL, string tokenForServiceID, string tokenForServiceURL, TimeSpan requestedTokenLifetime);

        AGAuthenticationResult Authenticate(HttpRequestBase request);
    }

    public interface IAGAuthenticatorConsumer
    {
        IAGAuthenticator AGAuthenticator { get; set; }
    }

    public interface IAGAuthenticatorFactory
    {
        IAGAuthenticator CreateInstance();
    }
}
