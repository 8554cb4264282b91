/*
 * Pins a single feature class id and delegates both site operations to
 * AuthenticationProtocolHelper with it. The check returns the protocol's enabled state. The ensure
 * call either switches the protocol on or deploys its package.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    [Localizable(false)]
    public static class UsernamePassword
    {
        private const string FeatureClassId = "d9c049fb-9ada-4acc-b396-f382b9dc81bd";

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
