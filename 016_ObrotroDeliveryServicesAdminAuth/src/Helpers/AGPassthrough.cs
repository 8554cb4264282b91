/*
 * Ties one authentication protocol, named by a fixed feature class id, to the shared helper. Both
 * site methods forward that id to AuthenticationProtocolHelper, and the predicate picks that
 * protocol out of a protocol list.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    [Localizable(false)]
    public static class AGPassthrough
    {
        public static readonly string FeatureClassId = "eb6311c8-3627-4df4-9b22-df66ebbbb492";

        public static bool IsDeployedAndEnabled(IISSiteDetails iisSiteDetails)
        {
            return AuthenticationProtocolHelper.IsDeployedAndEnabled(iisSiteDetails, FeatureClassId);
        }

        public static void EnsureDeployedAndEnabled(IISSiteDetails iisSiteDetails)
        {
            AuthenticationProtocolHelper.EnsureIsDeployedAndEnabled(iisSiteDetails, FeatureClassId);
        }

        public static Func<AuthenticationProtocol, bool> IsAGPassthroughProtocol()
        {
            // The comparison ignores case, so an id stored in upper case still matches, and a
            // protocol whose id is null never matches.
            return protocol => String.Compare(FeatureClassId, protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
