/*
 * Resolves gateway references into full gateways. Each reference's RefId is looked up among the
 * detail list's IDs, the match is cloned, and the clone takes the reference's Default flag.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Utilities
{
    public static class GatewayUtilities
    {
        public static List<GatewayDTO> PopulateGatewayReferences(List<GatewayRefDto> gatewayRefs,
            List<GatewayDTO> gatewayDetails)
        {
            // ToDictionary throws if two details share an ID or if an ID is null.
            var detailsLookup = gatewayDetails.ToDictionary(gw => gw.ID);
            // The output order follows gatewayRefs, and references whose lookup gives null are
            // dropped. Refs [A marked default, X] with details [A, B] give one gateway, A, marked
            // default, if the lookup for X gives null.
            return gatewayRefs.Select(gwRef => PopulateGatewayReference(gwRef, detailsLookup.GetOrDefault(gwRef.RefId)))
                .Where(gw=>gw != null)
                .ToList();
        }

        private static GatewayDTO PopulateGatewayReference(GatewayRefDto gwRef, GatewayDTO details)
        {
            if (gwRef == null || details == null)
            {
                return null;
            }
            var outgw = details.Clone();
                
            // Default comes from the reference, not from the matched details entry.
            outgw.Default = gwRef.Default;
            return outgw;
        }
    }
}
