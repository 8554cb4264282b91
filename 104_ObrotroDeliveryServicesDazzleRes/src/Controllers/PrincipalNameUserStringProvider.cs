/*
 * Uses the principal's Name claim as the user string and rejects a null principal with
 * ArgumentNullException.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    public class PrincipalNameUserStringProvider : IUserStringProvider
    {
        public string GetUserString(IClaimsPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException("claimsPrincipal");
            }
            return claimsPrincipal.Name;
        }
    }
}
