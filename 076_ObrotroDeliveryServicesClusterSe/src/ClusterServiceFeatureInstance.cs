/*
 * Deploys and retracts the cluster service for one feature instance. Deploy checks the instance
 * data, stores the deploy folder and config file location on the instance, then passes the folder,
 * the optional event source name and the start flag to a Deployer, which builds and runs the
 * install steps. Retract builds a Deployer from the instance alone and runs its removal steps, so
 * Path must already be set. Any failure is traced and rethrown, leaving IsDeployed unchanged.
 */
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.ClusterService.FeatureInstance
{
    public class ClusterServiceFeatureInstance : ConfigurableFeatureInstanceBase
    {
        public ClusterServiceFeatureInstance (Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies) : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {  
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                string deployFolder;

                // A missing key and an empty value both end in an ArgumentNullException that names
                // the key.
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                if (string.IsNullOrEmpty(deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                // Encode path and configuration file location
                this.Path = deployFolder;
                // For a folder of C:\Svc this gives
                // C:\Svc\Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config,
                // the file beside the service executable.
                this.ConfigLocation = System.IO.Path.Combine(deployFolder, Constants.ConfigurationFile);
                this.ConfigTypeName = FeatureConfigurationType.Agent.ToString();
                bool startService = false;

                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // bool.Parse accepts only true or false, in any case; other text throws
                    // FormatException, which the catch traces and rethrows.
                    startService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                // Get the name of the event source we should use. This is likely to be provided by another feature
                string eventSourceName = null;

                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                // Must come after Path is set, because the Deployer constructor reads
                // instance.Path and throws when it is empty; a null event source makes the
                // Deployer create a default one.
                Deployer deployment = new Deployer(this, eventSourceName, startService);

                deployment.Steps = deployment.CreateDeploymentSteps();

                deployment.Execute();

                // Reached only when Execute returns without throwing.
                this.IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[ClusterServiceFeatureInstance::Deploy] Failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        public override void Retract()
        {
            try
            {
                // The retract steps use only the deploy folder and the feature class, so the event
                // source and start flag are left at their defaults.
                Deployer deployment = new Deployer(this);

                deployment.Steps = deployment.CreateRetractSteps();
                deployment.Execute();

                this.IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[ClusterServiceFeatureInstance::Retract] Failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }
    }
}
