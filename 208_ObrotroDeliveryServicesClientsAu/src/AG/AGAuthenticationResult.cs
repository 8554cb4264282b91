/*
 * Holds one AG authentication outcome: a state, plus the token response or challenge action that
 * state implies.
 */
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    public class AGAuthenticationResult
    {
        public AGAuthenticationResultState Result { get; set; }
        public RequestTokenResponse RequestTokenResponse { get; set; }
        public ActionResult ChallengeActionResult { get; set; }
    }
}
