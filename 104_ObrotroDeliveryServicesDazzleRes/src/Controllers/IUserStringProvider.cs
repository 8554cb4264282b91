/*
 * Contract for turning a claims principal into a string identifying the user.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public interface IUserStringProvider
    {
        string GetUserString(IClaimsPrincipal claimsPrincipal);
    }
}
