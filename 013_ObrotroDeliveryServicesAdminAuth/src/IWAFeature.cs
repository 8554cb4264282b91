using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension
{
    public static class IWAFeature
    {
        /// <summary>
        /// Protocols are matched to this feature by comparing their FeatureClassId with this value,
        /// ignoring case.
        /// </summary>
        public const string FeatureId = "79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7"; // Corresponds to Integrated Windows Authentication Feature Class Id
        public const string WindowsFeatureName = "Web-Windows-Auth";

        /// <summary>
        /// Gets the Windows feature BL.
        /// </summary>
        /// <value>The Windows feature BL.</value>
        private static IWindowsFeatureBL WindowsFeatureBl;
        private static IWindowsFeatureBL WindowsFeatureBL
        {
            get
            {
                // Resolved lazily on first use and then cached for the process; there is no
                // locking, so two threads racing at first use may both resolve.
                return WindowsFeatureBl ?? (WindowsFeatureBl = IoC.Resolve<IWindowsFeatureBL>());
            }
        }

        /// <summary>
        /// Check if the Integrated Windows Authentication feature is deployed
        /// </summary>
        /// <param name="deployedProtocols"></param>
        /// <returns></returns>
        public static bool IsDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        { 
            // A null sequence counts as not deployed rather than throwing.
            return deployedProtocols != null && deployedProtocols.Any(protocol => IsIntegratedWindowsProtocol(protocol));
        }

        /// <summary>
        /// Check if the Integrated Windows Authentication feature is deployed and enabled
        /// </summary>
        /// <param name="deployedProtocols"></param>
        /// <returns></returns>
        public static bool IsDeployedAndEnabled(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            if (deployedProtocols == null)
            {
                return false;
            }
            
            // Only the first matching protocol is examined; if duplicates exist, a later enabled
            // one is ignored when the first is disabled.
            var iwa = deployedProtocols.FirstOrDefault(protocol => IsIntegratedWindowsProtocol(protocol));

            return iwa != null && iwa.Enabled;
        }

        /// <summary>
        /// Check if the Integrated Windows Authentication server role is deployed
        /// </summary>
        /// <returns></returns>
        public static bool IsServerRoleEnabled()
        {
            // Asks whether the named Windows feature is installed on the machine, independent of
            // any protocol settings.
            return WindowsFeatureBL.IsFeatureInstalled(WindowsFeatureName);
        }

        /// <summary>
        /// Enable the Integrated Windows Authentication server role
        /// </summary>
        /// <returns></returns>
        public static FeatureOperationResult EnableServerRole()
        {
            // Installs the Windows feature; the outcome is returned to the caller and not checked
            // here.
            return WindowsFeatureBL.AddFeature(WindowsFeatureName);
        }

        public static bool IsIntegratedWindowsProtocol(AuthenticationProtocol protocol)
        {
            // Case-insensitive comparison; a null protocol never matches, and a null
            // FeatureClassId simply does not match.
            return protocol != null && string.Compare(FeatureId, protocol.FeatureClassId, true) == 0;
        }
    }
}
