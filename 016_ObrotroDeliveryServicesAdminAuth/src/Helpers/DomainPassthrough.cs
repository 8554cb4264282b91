/*
 * Holds one fixed feature class id and passes it to AuthenticationProtocolHelper for both site
 * operations. One reports whether that protocol is present and enabled. The other enables it, or
 * selects and deploys its package when it is absent.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    [Localizable(false)]
    public static class DomainPassthrough
    {
        private const string FeatureClassId = "79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7";

        public static bool IsDeployedAndEnabled(IISSiteDetails iisSiteDetails)
        {
            return AuthenticationProtocolHelper.IsDeployedAndEnabled(iisSiteDetails, FeatureClassId);
        }

        public static void EnsureDeployedAndEnabled(IISSiteDetails iisSiteDetails)
        {
            AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(iisSiteDetails, FeatureClassId);
        }
    }
}
