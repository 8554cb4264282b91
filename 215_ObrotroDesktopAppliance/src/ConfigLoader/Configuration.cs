/*
 * Reads the desktop appliance section from web.config and pushes its communication and proxy
 * settings into the shared HTTP helpers. It then caches the section in application state, so
 * GetConfiguration returns the same object to every request and to the discovery code. Load must
 * run before any GetConfiguration call.
 */
using System.Web;
using System.Web.Configuration;

using Obrotro.DesktopAppliance.Config;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;

namespace Obrotro.DesktopAppliance.ConfigLoader
{
    public class Configuration
    {
        private const string CTXS_WEB_RECEIVER_CONFIGURATION_SECTION_PATH = "obrotro.deliveryservices/desktopAppliance";

        private const string CTXS_CONFIGURATION = "CtxsDesktopApplianceConfiguration";

        public static void Load()
        {
            // Load configuration from web.config (into our custom configuration class)
            var configSection = (DaConfigSection)WebConfigurationManager.GetSection(CTXS_WEB_RECEIVER_CONFIGURATION_SECTION_PATH);

            // Retry count, timeout and proxy settings are applied here, before the section is
            // published.
            HttpHelpers.Initialize(configSection.Communication.Attempts, configSection.Communication.Timeout);
            ProxyingWebRequest.Initialize(configSection.Communication.Proxy.Enabled, configSection.Communication.Proxy.ProcessName, configSection.Communication.Proxy.Port);

            SetConfiguration(configSection);
        }

        public static DaConfigSection GetConfiguration()
        {
            // Returns null until Load has stored the section. Callers get the shared instance, so
            // changes they make, such as discovery filling in endpoint URLs, are seen by all of
            // them.
            return (DaConfigSection)HttpContextBaseUtilities.Current.Application[CTXS_CONFIGURATION];
        }

        private static void SetConfiguration(DaConfigSection configuration)
        {
            HttpContextBaseUtilities.Current.Application[CTXS_CONFIGURATION] = configuration;
        }
    }
}
