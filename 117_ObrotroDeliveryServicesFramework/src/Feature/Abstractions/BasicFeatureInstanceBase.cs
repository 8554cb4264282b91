using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System.IO;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// Default implementation of the <see cref="IFeatureInstance"/> interface
    /// </summary>
    public class BasicFeatureInstanceBase<T> : ConfigurableFeatureInstanceBase where T : BasicFeatureDeployerBase, new()
    {
        /// <summary>
        /// Constructs a new instance of a basic feature instance
        /// </summary>
        /// <param name="instanceId">The unqiue instance id for this class instance</param>
        /// <param name="classId">The unqiue id of the class on which this instance is based</param>
        /// <param name="parentInstanceId">The unique id of the parent instance, or guid.empty if this is a top level instance</param>
        /// <param name="data">The dictionary properties under which this instance was deployed</param>
        /// <param name="deployed">Indicates whether this instance is currently deployed.</param>
        /// <param name="additionalDependencies">Any addition dependencies that this feature instance depend on</param>
        public BasicFeatureInstanceBase(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Deploys a child instance for this class based upon the specified properties
        /// </summary>
        /// <param name="parent">An instance of a parent instance</param>
        /// <param name="data">Deployment time properties, these properties should be supplimented with the properties supplied to the constructor</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployPath;
                // data.InstanceData is read directly, so a null InstanceData fails with a
                // NullReferenceException rather than the argument error.
                if (!data.InstanceData.TryGetValue(DeployFolderKey, out deployPath))
                {
                    throw new ArgumentNullException(DeployFolderKey);
                }

                if (string.IsNullOrEmpty(deployPath))
                {
                    throw new ArgumentNullException(DeployFolderKey);
                }

                // Path, ConfigLocation and ConfigTypeName are stored in Data before the steps run,
                // so they stay recorded even if execution fails.
                Path = deployPath;

                // A fresh deployer is created for every call and bound to this instance, so it
                // reads the Path and configuration values just set.
                var deployer = new T {Instance = this};

                // The configuration file is expected inside the deploy folder, e.g. "C:\App" plus
                // "web.config" gives "C:\App\web.config".
                ConfigLocation = System.IO.Path.Combine(deployPath, deployer.ConfigurationFileName);
                ConfigTypeName = FeatureConfigurationType.Executable.ToString();

                // Get the steps
                deployer.Steps = deployer.GetDeploymentSteps();

                // If everything went OK execute them.
                deployer.Execute();

                //Flags the instance as deployed
                IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("BasicFeatureInstanceBase: Deploy failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                // The exception is logged and rethrown unchanged, and IsDeployed keeps its earlier
                // value.
                throw;
            }

        }
        /// <summary>
        /// Removes a child instance for this class based upon the specified properties
        /// </summary>
        public override void Retract()
        {
            try
            {
                var deployer = new T {Instance = this};

                deployer.Steps = deployer.GetRetractSteps();

                deployer.Execute();

                // IsDeployed is cleared only after every retract step succeeds.
                IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("BasicFeatureInstanceBase: Retract failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }

    }
}
