/*
 * Declares the MireTor authentication contract: an authenticator, set up with token request
 * parameters, that turns a RequestTokenResponse into a MireTorAuthResult, and a factory that
 * returns one through GetInstance.
 */
using System;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    public enum MireTorAuthResultState
    {
        TokenResponseReceived,
        ChallengeReceived,

        // The names the desktop appliance's smart card controller reads for the same results.
        Succeeded = TokenResponseReceived,
        InvalidPrimaryToken = ChallengeReceived
    }

    public interface IMireTorAuthenticator
    {
        void SetTokenRequestParameters(string serviceUrl, string tokenForServiceId, string tokenForServiceUrl, TimeSpan requestedTokenLifetime);

        MireTorAuthResult Authenticate(RequestTokenResponse requestTokenResponse);
    }

    public interface IMireTorAuthenticatorFactory
    {
        IMireTorAuthenticator GetInstance();
    }
}
