using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// The deployer of a basic feature instance: its steps work on the instance's deploy folder
    /// with the files of its feature class.
    /// </summary>
    public abstract class BasicFeatureDeployerBase : FeatureDeployment
    {
        /// <summary>
        /// The instance being deployed or retracted.
        /// </summary>
        public ConfigurableFeatureInstanceBase Instance { get; set; }

        /// <summary>
        /// The name of the configuration file in the deploy folder.
        /// </summary>
        public virtual string ConfigurationFileName
        {
            get { return "web.config"; }
        }

        public string DeployFolder
        {
            get { return Instance.Path; }
        }

        public FeatureClass FeatureClass
        {
            get { return Instance.FeatureClass; }
        }

        public abstract List<DeploymentStep> GetDeploymentSteps();

        public abstract List<DeploymentStep> GetRetractSteps();
    }
}
