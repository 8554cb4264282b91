/*
 * Checks whether one authentication protocol, chosen by its feature class id, is deployed and
 * enabled on an IIS site, and can make it so. Each public method resolves the authentication
 * business layer from IoC on every call and reads the site's protocols. When no protocol matches,
 * the enabling path selects a matching authentication package and redeploys the whole package list
 * instead. Ids are matched with an ordinal, case-insensitive comparison.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers
{
    public static class AuthenticationProtocolHelper
    {
        public static bool IsDeployedAndEnabled(IISSiteDetails iisSiteDetails, string featureClassId)
        {
            if (String.IsNullOrEmpty(featureClassId))
            {
                // An empty id is rejected with the same exception type as a null one.
                throw new ArgumentNullException("featureClassId");
            }

            IAuthenticationBL proxy = IoC.Resolve<IAuthenticationBL>();
            var protocols = proxy.GetProtocols(iisSiteDetails);
            if (protocols != null)
            {
                AuthenticationProtocol protocol = protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
                // A protocol that is present but disabled yields false, as does no match or a null
                // list.
                return (protocol != null ? protocol.Enabled : false);
            }

            return false;
        }

        public static void EnsureIsDeployedAndEnabled(IISSiteDetails iisSiteDetails, string featureClassId)
        {
            if (String.IsNullOrEmpty(featureClassId))
            {
                throw new ArgumentNullException("featureClassId");
            }

            IAuthenticationBL proxy = IoC.Resolve<IAuthenticationBL>();
            var protocols = proxy.GetProtocols(iisSiteDetails);
            AuthenticationProtocol protocol = protocols.FirstOrDefault(IsProtocolOfType(featureClassId));
            if (protocol != null)
            {
                if (!protocol.Enabled)
                {
                    // Only a disabled protocol triggers an update, so an already enabled one
                    // leaves the site untouched.
                    proxy.UpdateProtocolEnabled(iisSiteDetails, protocol.ProtocolChoice, true);
                }
            }
            else
            {
                var updatedPackages = proxy.GetUpdatedPackages(iisSiteDetails);
                Package package = updatedPackages.FirstOrDefault(IsPackageOfType(featureClassId));
                // If no package matches, or the match is not an AuthenticationPackage, the site
                // stays unchanged and no error is raised.
                if (package != null && package is AuthenticationPackage)
                {
                    ((AuthenticationPackage)package).IsSelected = true;
                    // The full updated list is sent back, and the IsSelected flag set just above
                    // travels with it.
                    proxy.UpdateDeployedProtocols(iisSiteDetails, updatedPackages);
                }
            }
        }

        private static Func<AuthenticationProtocol, bool> IsProtocolOfType(string featureClassId)
        {
            return p => String.Compare(p.FeatureClassId, featureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static Func<Package, bool> IsPackageOfType(string featureClassId)
        {
            return p => String.Compare(p.FeatureClassId, featureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
