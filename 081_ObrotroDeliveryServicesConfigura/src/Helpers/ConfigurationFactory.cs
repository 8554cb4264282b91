/*
 * Chooses how to open a feature instance's configuration from its ConfigTypeName. Executable types
 * go through MappedExeConfigurationHelper and web types through WebConfigurationHelper, each of
 * which may use an overriding manager. Unrecognised type names give null instead of throwing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Feature;
using System.Web.Configuration;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Static entry point used by the cmdlet provider's NewDrive.
    /// </summary>
    public static class ConfigurationFactory
    {
        public static Config.IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }            

            // The instance must be an IConfigurableFeatureInstance, or this cast throws
            // InvalidCastException.
            IConfigurableFeatureInstance configurableInstance = (IConfigurableFeatureInstance) instance;

            // Load the configuration manager appropriate to the feature type.
            FeatureConfigurationType configType;
            try
            {
                // Enum.Parse is case-sensitive here, so "Web" parses but "web" raises
                // ArgumentException and the method returns null. A null type name raises
                // ArgumentNullException, which is also caught because it derives from
                // ArgumentException.
                configType =
                    (FeatureConfigurationType)
                    Enum.Parse(typeof (FeatureConfigurationType), configurableInstance.ConfigTypeName);
            }
            catch (ArgumentException)
            {
                return null;
            }

            switch (configType)
            {
                case FeatureConfigurationType.Executable:
                    return OpenExecutableConfiguration(instance);

                case FeatureConfigurationType.Web:
                    return OpenWebConfiguration(instance);
                // A numeric string can parse to a value outside the two handled cases; such values
                // also give null.
                default:
                    return null;
            }
        }

        private static Config.IConfiguration OpenWebConfiguration(IFeatureInstance instance)
        {
            // WebConfigurationHelper uses its overridable ConfigurationManager when set, otherwise
            // its built-in web wrapper.
            Config.IConfiguration config = WebConfigurationHelper.OpenConfiguration(instance);
            return config;
        }

        private static Config.IConfiguration OpenExecutableConfiguration(IFeatureInstance instance)
        {
            // MappedExeConfigurationHelper uses its overridable ConfigurationManager when set,
            // otherwise its built-in mapped-exe wrapper.
            Config.IConfiguration config = MappedExeConfigurationHelper.OpenConfiguration(instance);
            return config;
        }
    }
}
