/*
 * Loads the webReceiver configuration section and caches it in the current HTTP application state
 * under a fixed key, where the getters read it back. LoadWebConfig reads the section from the web
 * application's configuration, checks its consistency, caches it and applies its communication
 * settings to the HTTP helper and the proxying web request; any failure is logged and swallowed.
 * ReadConfigurationFromFile instead opens an explicit file, caches that file's section without a
 * consistency check and lets exceptions propagate. One of the two loaders must run before
 * GetConfiguration, GetServerSettings or GetClientSettings so that the cached section is present.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Web;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Client;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;
using ConfigurationManager = System.Configuration.ConfigurationManager;
using System.Web.Configuration;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    /// <summary>
    ///     Configuration class containing common methods and resource paths
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Section path under which the receiver settings sit, both in the web configuration and in
        /// a mapped file.
        /// </summary>
        private const string NORSAVAN_WEB_RECEIVER_CONFIGURATION_SECTION_PATH = "obrotro.deliveryservices/webReceiver";
        /// <summary>
        /// Same source name as the discovery loader uses, so both write through one trace
        /// configuration.
        /// </summary>
        private static readonly TraceSource ConfigTraceSource = new TraceSource("Obrotro.Web.Receiver.Configuration");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(ConfigTraceSource);

        /// <summary>
        /// Application-state key for the cached section, which is shared across the whole
        /// application.
        /// </summary>
        private const string NORSAVAN_CONFIGURATION = "NorsavanWebReceiverConfiguration";

        public const string WIN32_PATH = "Win32Path";
        public const string WIN32_VERSION = "Win32Version";
        public const string MACOS_PATH = "MacOSPath";
        public const string MACOS_VERSION = "MacOSVersion";

        public const string HTML5_PATH = "Html5Path";

        /// <summary>
        ///     Loads web.config and inserts attributes into HTTP Context Application
        /// </summary>
        public static void LoadWebConfig()
        {
            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Loading web.config.");

            try
            {
                var config = (WebReceiverConfigSection)
                    WebConfigurationManager.GetSection(
                        NORSAVAN_WEB_RECEIVER_CONFIGURATION_SECTION_PATH);
                // Runs before caching, so an inconsistent section is never stored and any
                // previously cached section stays in place.
                config.CheckConfigurationConsistency();
                SetConfiguration(config);

                // Caching has already happened, so if one of these initializers throws, the
                // section stays stored even though the failure is logged.
                HttpHelpers.Initialize(config.ServerSettings.Communication.Attempts,
                    config.ServerSettings.Communication.Timeout);

                ProxyingWebRequest.Initialize(config.ServerSettings.Communication.Proxy.Enabled,
                                    config.ServerSettings.Communication.Proxy.ProcessName,
                                    config.ServerSettings.Communication.Proxy.Port);
            }
            catch (Exception exception)
            {
                // Failures are only logged, so a caller cannot tell from this method whether
                // loading succeeded.
                Logger.LogConfigurationLoadFailure(exception);
            }

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Completed loading web.config.");
        }

        public static System.Configuration.Configuration ReadConfigurationFromFile(string configFilePath)
        {
            var map = new ExeConfigurationFileMap
                      {
                          ExeConfigFilename = configFilePath
                      };

            // Opens the file as a standalone configuration with no user-level overlay.
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                map,
                ConfigurationUserLevel.None);

            var section = (WebReceiverConfigSection)config.GetSection(NORSAVAN_WEB_RECEIVER_CONFIGURATION_SECTION_PATH);
            // Replaces whatever section is cached, including one loaded by LoadWebConfig, and
            // skips the consistency check.
            SetConfiguration(section);

            return config;
        }

        public static WebReceiverConfigSection GetConfiguration()
        {
            // Returns the section last cached by either loader; nothing is reloaded on this call.
            return (WebReceiverConfigSection) HttpContextBaseUtilities.Current.Application[NORSAVAN_CONFIGURATION];
        }

        private static void SetConfiguration(WebReceiverConfigSection configuration)
        {
            HttpContextBaseUtilities.Current.Application[NORSAVAN_CONFIGURATION] = configuration;
        }

        public static ServerSettings GetServerSettings()
        {
            return GetConfiguration().ServerSettings;
        }

        public static ClientSettings GetClientSettings()
        {
            return GetConfiguration().ClientSettings;
        }
    }
}
