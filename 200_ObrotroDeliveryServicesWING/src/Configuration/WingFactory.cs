using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.Configuration.WING.Authentication;
using Obrotro.DeliveryServices.Configuration.WING.Farms;
using Obrotro.DeliveryServices.Configuration.WING.Resources;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.WING.Configuration
{
    /// <summary>
    /// This class implements the IConfiguredObjectFactory allowing Wing configuration to be created. Each time CreateObject is called, a new wing "context" is generated
    /// </summary>
    public class WingFactory : IConfiguredObjectFactory
    {
        /// <summary>
        /// Create a Wing configured resource
        /// </summary>
        /// <param name="element">This object should be an instance of WingConfigurationElement</param>
        public object CreateObject(ConfigurationElement element)
        {
            // The "as" cast turns any element that is not a WingConfigurationElement into null, so
            // the call returns null instead of throwing.
            return this.CreateWingStaticWrapper(element as WingConfigurationElement);
        }

        /// <summary>
        /// Creates an IStaticWrapper object based on the configuration of our application.
        /// </summary>
        /// <param name="wingConfig">A WingConfigurationElement containing references to configuration</param>
        /// <returns>An IStaticWrapper object whose Wing settings are finalized.</returns>
        public WingStaticWrapper CreateWingStaticWrapper(WingConfigurationElement wingConfig)
        {
            // A null configuration yields a null wrapper rather than an exception; callers must
            // check the result.
            if (wingConfig == null)
            {
                return null;
            }

            string providerChainContent;
            var settings = GetSettings(wingConfig, out providerChainContent);

            // Provider chains exist only when a resources settings group was found, so the
            // chain-less constructor covers apps without resources.
            var wingStaticWrapper = (providerChainContent != null)   ?
                new WingStaticWrapper(settings, providerChainContent) : 
                new WingStaticWrapper(settings) ;

            return wingStaticWrapper;
        }

        /// <summary>
        /// Extracts the configuration setting that wingConfig refers to
        /// </summary>
        public static Dictionary<string, string> GetSettings(WingConfigurationElement wingConfig, out string providerChainContent)
        {
            var configSettings = new Dictionary<string, string>();

            //References that are optional for the Wing Configuration to hold are not required for all applications. Therefore we check for any
            //configuration references that exist in a specific App's web.config that 
            //must then be appended to the WingConfigurationElement parameter given to us.
            
            // Retrieve farm info and apply to wingConfig
            // ------------------------------------------
            var path = wingConfig.FarmsetPath;
            var name = wingConfig.FarmsetName;
           
            // A missing or differently typed farmset section is skipped silently and adds no farm
            // settings.
            var farmsetElement = ConfigurationUtil.GetSection(path) as FarmsetsSectionHandler;
            if (farmsetElement != null)
            {
                // When the section exists, the named farmset is assumed to exist; a null entry
                // here would fail on ToDictionary.
                var element = farmsetElement.Farmsets[name];
                configSettings.AddAll(element.ToDictionary());
            }

            // Retrieve authentication and resources information and apply to wingConfig
            // -------------------------------------------------------------------------

            //Authentication is kind of optional
            path = wingConfig.AuthenticationPath;
            name = wingConfig.AuthenticationName;

            // Authentication settings are added only when both the section and the named group are
            // present.
            var authSection = ConfigurationUtil.GetSection(path) as AuthSectionHandler;
            if (authSection != null)
            {
                var authSettings = authSection.SettingsGroups[name];
                if (authSettings != null)
                {
                    configSettings.AddAll(authSettings.ToDictionary());
                }
            }

            //but resources are optional
            path = wingConfig.ResourcesPath;
            name = wingConfig.ResourcesName;
            // Assigned before any early exit so the out parameter is always set, and stays null
            // unless resource settings are found.
            providerChainContent = null;

            // Resources are looked up only when both path and name are non-empty; either one blank
            // skips the section entirely.
            var mustContainResourceSettingsGroup = !(string.IsNullOrEmpty(path) || string.IsNullOrEmpty(name));
            if (mustContainResourceSettingsGroup)
            {
                var resourcesSection = ConfigurationUtil.GetSection(path) as ResourcesSectionHandler;
                if (resourcesSection != null)
                {
                    var resSettings = resourcesSection.SettingsGroups[name];
                    if (resSettings != null)
                    {
                        configSettings.AddAll(resSettings.ToDictionary());
                        // The provider chains are written out as Wing XML text, which the wrapper
                        // receives together with the flat settings.
                        var resChains = new StringBuilder();
                        resSettings.ProviderChains.ToWingXML(resChains);
                        providerChainContent = resChains.ToString();
                    }
                }
            }

            return configSettings;
        }
    }
}
