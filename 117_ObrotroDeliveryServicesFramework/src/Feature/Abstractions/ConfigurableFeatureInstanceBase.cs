using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// A base class for creating fetaure instances, implements <see cref="IConfigurableFeatureInstance"/>
    /// </summary>
    public class ConfigurableFeatureInstanceBase : FeatureInstanceBase, IConfigurableFeatureInstance
    {
        /// <summary>
        /// The path where this feature instance was or will be unpacked to
        /// </summary>
        /// <remarks>
        /// Type System.String
        /// </remarks>
        public const string DeployFolderKey = "DeployFolder";

        /// <summary>
        /// The full path of the configuration file defined for this operation
        /// </summary>
        /// <remarks>
        /// Type System.String
        /// </remarks>
        public const string ConfigurationLocationKey = "ConfigLocation";
        /// <summary>
        /// The configuration type of the configuration file, see <see cref="FeatureConfigurationType"/>
        /// </summary>
        /// <remarks>
        /// Type System.String
        /// </remarks>
        public const string ConfigurationTypeNameKey = "ConfigTypeName";

        /// <summary>
        /// The path where this feature instance was or will be unpacked to
        /// </summary>
        public string Path { get { return Data[DeployFolderKey]; } protected set { Data[DeployFolderKey] = value; } }
        /// <summary>
        /// The full path of the configuration file defined for this operation
        /// </summary>
        public string ConfigLocation { get { return Data[ConfigurationLocationKey]; } protected set { Data[ConfigurationLocationKey] = value; } }
        
        /// <summary>
        /// The configuration type of the configuration file, see <see cref="FeatureConfigurationType"/>
        /// </summary>
        public string ConfigTypeName { get { return Data[ConfigurationTypeNameKey]; } protected set { Data[ConfigurationTypeNameKey] = value; } }

        /// <summary>
        /// Constructs a basic, configurable feature class instance
        /// </summary>
        /// <param name="id">The unique id to be given to the instance</param>
        /// <param name="classType">The id of the class</param>
        /// <param name="parent">The unique id of the parent, or guid.empty if this is a top level instance</param>
        /// <param name="data">The dictionary properties under which this instance was deployed</param>
        /// <param name="isDeployed">Indicates whether this instance is currently deployed.</param>
        /// <param name="additionalDependencies">Any addition dependencies that this feature instance depend on</param>
        public ConfigurableFeatureInstanceBase(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies) 
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }
    }
}
