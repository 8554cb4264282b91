/*
 * Holds one MireTor token request outcome: a state, plus the token response or the parsed
 * challenge that goes with it.
 */
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    public class MireTorAuthResult
    {
        public MireTorAuthResultState State { get; set; }
        public RequestTokenResponse RequestTokenResponse { get; set; }
        public ObneZoChallenge Challenge { get; set; }
    }
}
