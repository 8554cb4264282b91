/*
 * Represents a deployable instance of the subscriptions store service feature and drives its
 * install and removal through Deployer. Deploy reads the deploy folder, optional start flag and
 * event source from the supplied instance data, records the path and configuration location on the
 * instance, then builds and executes the deployment steps. Retract builds and executes the removal
 * steps. IsDeployed changes only after the steps finish, and any exception is traced and rethrown.
 */
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.IO;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.FeatureInstance
{
    public class SubscriptionsStoreServiceFeatureInstance : ConfigurableFeatureInstanceBase
    {
        public SubscriptionsStoreServiceFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
        : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies) { }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope"), SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes")]
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployFolder;
                // A missing or empty DeployFolder throws ArgumentNullException before any step is
                // built or run.
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out deployFolder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }
                if (string.IsNullOrEmpty(deployFolder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }

                // Path must be set before the Deployer is built, because its constructor reads it
                // as the deploy directory.
                Path = deployFolder;
                // The configuration file sits beside the service executable in the deploy folder.
                ConfigLocation = System.IO.Path.Combine(deployFolder, Constants.ConfigurationFile);
                ConfigTypeName = FeatureConfigurationType.DotNetLocalMachineConfiguration.ToString();

                var startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // bool.Parse accepts only "True" or "False", ignoring case; any other value
                    // throws FormatException, which the catch traces and rethrows.
                    startService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                string eventSource = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    // An absent or empty value makes the Deployer create and use the default event
                    // source.
                    eventSource = data.InstanceData[Constants.EventSourceKey];
                }

                var deployer = new Deployer(this, eventSource, startService);
                deployer.Steps = deployer.CreateDeploymentSteps();
                deployer.Execute();

                // Reached only when every step executed without throwing.
                IsDeployed = true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SubscriptionsStoreServiceFeatureInstance: Deploy failed due to exception: ");
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        public override void Retract()
        {
            try
            {
                // Relies on Path already being set, since an empty Path makes the Deployer
                // constructor throw.
                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                deployer.Execute();

                IsDeployed = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SubscriptionsStoreServiceFeatureInstance: Retract failed due to exception: ");
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Builds a Deployer from the stored Data rather than from Deploy's arguments. Unlike
        /// Deploy, an absent or empty event source is replaced by the default name, so
        /// CreateDefaultEventSource ends up false and no source-creation step is added.
        /// </summary>
        private Deployer GetDeployer()
        {
            bool startService = false;
            if (Data.ContainsKey(Constants.StartServiceKey))
            {
                startService = bool.Parse(Data[Constants.StartServiceKey]);
            }

            string eventSource;
            if (Data.ContainsKey(Constants.EventSourceKey) && !string.IsNullOrEmpty(Data[Constants.EventSourceKey]))
            {
                eventSource = Data[Constants.EventSourceKey];
            }
            else
            {
                eventSource = Resources.DefaultEventSourceName;
            }

            var deployer = new Deployer(this, eventSource, startService);
            return deployer;
        }
    }
}
