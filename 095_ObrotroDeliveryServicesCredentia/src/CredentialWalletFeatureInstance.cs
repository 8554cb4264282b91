/*
 * Deploys and retracts the credential wallet service for one feature instance. Deploy validates
 * the instance settings, records the deploy folder as Path along with the configuration location
 * and type, then passes the parsed flags to a Deployer, which builds and runs the install steps in
 * order. Retract runs the removal steps through a Deployer built from the same instance, so it
 * relies on Path already holding a folder. Each method changes IsDeployed only after every step
 * has run, and traces and then rethrows any exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.FeatureInstance
{
    public class CredentialWalletFeatureInstance : ConfigurableFeatureInstanceBase
    {
        public CredentialWalletFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies)
        : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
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
                // A missing key and an empty value both raise ArgumentNullException named after
                // DeployFolderKey, so callers cannot tell the two cases apart by exception type.
                if ( !data.InstanceData.TryGetValue(Constants.DeployFolderKey, out deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                if (string.IsNullOrEmpty(deployFolder))
                {
                    throw new ArgumentNullException(Constants.DeployFolderKey);
                }

                // Set the ConfigLocation and ConfigTypeName so that the parent can save the config location. Necessary for Install and Deploy to work.
                Path = deployFolder;
                ConfigLocation = System.IO.Path.Combine(deployFolder, Constants.ConfigurationFile);
                ConfigTypeName = FeatureConfigurationType.GeneralServiceConfig.ToString();

                bool startService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // bool.Parse accepts "True" or "false" in any case. A value such as "yes" or
                    // "1" throws FormatException, which the catch traces and rethrows, leaving
                    // IsDeployed unchanged.
                    startService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                bool cluster = false;
                if (data.InstanceData.ContainsKey(Constants.ClusterKey))
                {
                    cluster = bool.Parse(data.InstanceData[Constants.ClusterKey]);
                }

                string eventSourceName = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    // A null or empty source makes the Deployer register the default event source
                    // and use it instead.
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                // Path must be assigned above before this line, because the Deployer constructor
                // reads instance.Path and throws ArgumentOutOfRangeException when it is empty.
                Deployer deployment   = new Deployer(this, eventSourceName, startService, cluster);
                // Execute needs Steps to be set first. The list runs in order: groups, the
                // service-name check, the folder and its ACL, files, then service install,
                // logging, start mode and an optional start.
                deployment.Steps      = deployment.CreateDeploymentSteps();
                deployment.Execute();

                // This line is reached only if Execute returns without throwing.
                IsDeployed = true;

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("CredentialWalletFeatureInstance:Deploy failed due to exception: ");
                System.Diagnostics.Trace.WriteLine(e.ToString());
                // The bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }

        public override void Retract()
        {
            try
            {
                // The short constructor passes a null event source and false flags, which the
                // retract steps do not use.
                Deployer deployment   = new Deployer(this);
                deployment.Steps      = deployment.CreateRetractSteps();
                deployment.Execute();

                IsDeployed = false;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("CredentialWalletFeatureInstance:Retract failed due to exception: ");
                System.Diagnostics.Trace.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Helper function which creates a Deployer for the feature instance
        /// from the settings stored in its data.
        /// </summary>
        /// <returns>Deployer for this service.</returns>
        private Deployer GetDeployer()
        {
            bool startService = false;
            if (Data.ContainsKey(Constants.StartServiceKey))
            {
                startService = bool.Parse(Data[Constants.StartServiceKey]);
            }

            string eventSourceName;
            // Unlike Deploy, an absent or empty event source resolves here to the resource default
            // rather than staying null.
            if (Data.ContainsKey(Constants.EventSourceKey) && !string.IsNullOrEmpty(Data[Constants.EventSourceKey]))
            {
                eventSourceName = Data[Constants.EventSourceKey];
            }
            else
            {
                eventSourceName = Properties.Resources.DefaultEventSourceName;
            }

            bool cluster = false;
            if (Data.ContainsKey(Constants.ClusterKey))
            {
                // This follows the same parse rule as Deploy, so a value that is not a boolean
                // throws FormatException.
                cluster = bool.Parse(Data[Constants.ClusterKey]);
            }
            return new Deployer(this, eventSourceName, startService, cluster);
        }
    }
}
