/*
 * Opens the configuration file named by a configurable feature instance's ConfigLocation as a
 * mapped executable configuration and returns it wrapped in ConfigurationWrapper.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// The default IConfigurationManager used by MappedExeConfigurationHelper for executable-type
    /// features.
    /// </summary>
    public class MappedExeConfigurationManagerWrapper : IConfigurationManager
    {
        /// <summary>
        /// Opens configuration based on an instance.  This method creates an <see cref="IConfiguration"/>
        /// instance from a <see cref="IConfigurableFeatureInstance"/>.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public IConfiguration Open(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // An instance that is not an IConfigurableFeatureInstance makes this cast throw
            // InvalidCastException.
            IConfigurableFeatureInstance configurableInstance = (IConfigurableFeatureInstance)instance;

            // ConfigurationUserLevel.None opens the mapped file without any per-user configuration
            // layered on top.
            return
                new ConfigurationWrapper(System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(
                        new ExeConfigurationFileMap { ExeConfigFilename = configurableInstance.ConfigLocation },
                        ConfigurationUserLevel.None));            
        }
    }
}
