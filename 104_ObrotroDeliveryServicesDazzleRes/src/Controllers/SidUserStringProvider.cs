/*
 * Gets a user string from a principal's claims by finding a security-identifier claim and
 * returning its user part. If there is none, it logs an error and returns null.
 */
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class SidUserStringProvider : IUserStringProvider
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public string GetUserString(IClaimsPrincipal claimsPrincipal)
        {
            return FindUserSidFromClaims(claimsPrincipal.Claims);
        }

        private static string FindUserSidFromClaims(IEnumerable<Claim> claims)
        {
            // Only the first matching claim is used when the principal carries several.
            Claim sidClaim = claims.FirstOrDefault(SecurityIdentifierClaim.IsSecurityIdentifierClaim);
            if (sidClaim == null)
            {
                Tracer.WriteError("Failed to find required SecurityIdentifierClaim in request claims.");
                DazzleResourcesLogger.LogNoUserSidClaimFound();
            }

            // A missing claim yields null rather than an exception, so callers must handle a null
            // user string.
            return sidClaim != null
                       ? SecurityIdentifierClaim.User(sidClaim)
                       : null;
        }
    }
}
