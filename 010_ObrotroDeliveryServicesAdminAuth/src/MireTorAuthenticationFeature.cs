/*
 * Decides whether the MireTor protocol is among the deployed authentication protocols. It matches
 * each protocol's FeatureClassId against a fixed GUID string, ignoring case. IsDeployed needs only
 * a match, while IsDeployedAndEnabled also reads the Enabled flag of the first match. A null
 * collection or a null protocol counts as no match. The Windows feature logic is resolved from the
 * IoC container on first access and then cached in a static field.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.MireTorExtension
{
    public static class MireTorAuthenticationFeature
    {
        public const string FeatureId = "D419AE28-347A-41DD-8CCB-2C9DBF8EFCE9";

        private static IWindowsFeatureBL windowsFeatureBl;

        private static IWindowsFeatureBL WindowsFeatureBL
        {
            // The first read resolves the service and stores it, and every later read returns that
            // stored instance.
            get { return windowsFeatureBl ?? (windowsFeatureBl = IoC.Resolve<IWindowsFeatureBL>()); }
        }

        public static bool IsDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            // A null collection, an empty one, or one with no matching FeatureClassId all yield
            // false.
            return deployedProtocols != null && deployedProtocols.Any(IsMireTorProtocol);
        }

        public static bool IsDeployedAndEnabled(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            if (deployedProtocols == null)
            {
                return false;
            }

            // Only the first matching protocol is consulted, so if two match, the first one's
            // Enabled flag decides.
            var cfProtocol = deployedProtocols.FirstOrDefault(IsMireTorProtocol);

            return cfProtocol != null && cfProtocol.Enabled;
        }

        public static bool IsMireTorProtocol(AuthenticationProtocol protocol)
        {
            // The comparison ignores case, so a lowercase form of the GUID also matches.
            return protocol != null && protocol.FeatureClassId.Equals(FeatureId, System.StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool IsMireTor(this AuthenticationProtocol protocol)
        {
            // Same test as IsMireTorProtocol, exposed as an extension method.
            return protocol != null && protocol.FeatureClassId.Equals(FeatureId, System.StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
