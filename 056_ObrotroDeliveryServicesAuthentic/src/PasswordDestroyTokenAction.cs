/*
 * When a token is destroyed, deletes the stored passwords behind every password claim on its
 * principal. It returns true only when at least one such claim was found.
 */
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    public class PasswordDestroyTokenAction : IDestroyTokenAction
    {
        public bool DestroyToken(IToken token)
        {
            // Principal and claims are checked before use; the token itself is not.
            if (token.Principal != null && token.Principal.Claims != null && token.Principal.Claims.Count > 0)
            {
                var passwordClaims = Claim.FindClaims(token.Principal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword");

                if (passwordClaims != null && passwordClaims.Count > 0)
                {
                    TraceHelper.Tracer.WriteVerbose("[PasswordDestroyTokenAction.DestroyToken] Deleting passwords held.");

                    foreach (var claim in passwordClaims)
                    {
                        // Every matching claim is deleted, not just the first one that GetPassword
                        // reads.
                        HasPasswordClaim.DeletePassword(claim);
                    }

                    return true;
                }
            }

            return false;
        }
    }
}
