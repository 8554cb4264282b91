using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System.Diagnostics;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance
{
    /// <summary>
    /// This class represents an Configuration Replication service host feature instance.
    /// </summary>
    public class ConfigurationReplicationFeatureInstance : ConfigurableFeatureInstanceBase
    {
        /// <summary>
        /// The constructor used by the service and deployment architecture to create an existing instance of the agent.
        /// </summary>
        /// <param name="instanceId">The unique identifier of the feature instance.</param>
        /// <param name="classId">The identifier of the feature class that defined this feature instance.</param>
        /// <param name="parentInstanceId">Identifies the instance ID of the element that this instance is attached to directly.</param>
        /// <param name="data">Fully populated instance properties.</param>
        /// <param name="deployed">Indicates whether this service is deployed or not.</param>
        /// <param name="additionalDependencies">Includes extra dependencies conditional upon the parent instance.</param>
        public ConfigurationReplicationFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
            :
            base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Deploys the Configuration Replication Agent
        /// <para>deploymentFolder - LocalMachine destination folder for the agent.</para>
        /// <para>eventSourcename - event log.</para>
        /// </summary>
        /// <param name="parent">The parent that this instance is installed upon</param>
        /// <param name="data">Contains the installation criteria</param>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployFolder;
                // A missing key and an empty value are rejected separately but both surface as
                // ArgumentNullException naming the DeployFolder key.
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                if (string.IsNullOrEmpty(deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                // Path and ConfigLocation are set before the Deployer is built, because its
                // constructor reads instance.Path and throws if it is empty.
                Path = deployFolder;
                ConfigLocation = System.IO.Path.Combine(deployFolder, Constants.ConfigurationFile);
                this.ConfigTypeName = FeatureConfigurationType.Xml.ToString();

                var startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // bool.Parse accepts only "True" or "False" in any case, with surrounding
                    // spaces allowed; any other text throws FormatException and aborts the deploy
                    // before any step runs.
                    startService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                // Left null when the key is absent, so the Deployer creates and uses the default
                // event source instead of a supplied one.
                string eventSourceName = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                var deployer = new Deployer(this, eventSourceName, startService);
                deployer.Steps = deployer.CreateDeploymentSteps();
                deployer.Execute();

                // Set only after every step has executed; if any step throws, the instance stays
                // marked as not deployed.
                IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ConfigurationReplicationFeatureInstance:Deploy failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                // The exception is rethrown after tracing, so the caller still sees the failure
                // and its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Removes the deployed agent
        /// </summary>
        public override void Retract()
        {
            try
            {
                // Retraction needs no event source or start flag, so the single-argument
                // constructor is used; Path must still be set or the constructor throws.
                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                deployer.Execute();
                // IsDeployed is cleared only when every retract step succeeds; a failure part-way
                // leaves it true.
                IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ConfigurationReplicationFeatureInstance:Retract failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Creates a deployer from the instance's stored data
        /// </summary>
        private Deployer GetDeployer()
        {
            var startService = false;
            if (this.Data.ContainsKey(Constants.StartServiceKey))
            {
                startService = bool.Parse(this.Data[Constants.StartServiceKey]);
            }

            // Unlike Deploy, an empty stored value falls back to the default source name here, so
            // the Deployer never creates the default source through this path.
            string eventSourceName;
            if (this.Data.ContainsKey(Constants.EventSourceKey) && !string.IsNullOrEmpty(this.Data[Constants.EventSourceKey]))
            {
                eventSourceName = this.Data[Constants.EventSourceKey];
            }
            else
            {
                eventSourceName = Resources.DefaultEventSourceName;
            }

            var deployer = new Deployer(this, eventSourceName, startService);
            return deployer;
        }
    }
}
