/*
 * Represents a deployable domain-service feature instance. Deploy checks and reads the instance
 * settings, records the install path and config file location on the instance, then builds a
 * Deployer and runs its deployment steps. Retract builds a Deployer from the instance alone and
 * runs its removal steps. IsDeployed changes only after Execute returns, so a failing step leaves
 * it as it was; both methods trace the exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.DomainService.FeatureInstance
{
    public class DomainServiceFeatureInstance : ConfigurableFeatureInstanceBase
    {
        public DomainServiceFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data, bool deployed, IList<FeatureDependency> additionalDependencies) :
            base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        [System.ComponentModel.Localizable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Does not support being localized.")]
        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            try
            {
                // A missing DeployFolder and an empty one both throw ArgumentNullException; it is
                // the only setting that has no fallback.
                if (data == null) throw new ArgumentNullException("data");

                string folder;
                if (!data.InstanceData.TryGetValue(Constants.DeployFolderKey, out folder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }

                if (string.IsNullOrEmpty(folder))
                {
                    throw new ArgumentNullException("DeployFolder");
                }

                string serviceName;
                data.InstanceData.TryGetValue(Constants.ServiceNameKey, out serviceName);
                if (string.IsNullOrEmpty(serviceName))
                {
                    serviceName = Constants.DefaultDomainServiceName;
                }

                string serviceDisplayName;
                data.InstanceData.TryGetValue(Constants.ServiceDisplayNameKey, out serviceDisplayName);
                if (string.IsNullOrEmpty(serviceDisplayName))
                {
                    serviceDisplayName = Resources.ServiceDisplayName;
                }

                // Path must be set before the Deployer is created, because its constructor reads
                // instance.Path as the deploy directory and throws if it is empty. For a folder
                // C:\Svc, ConfigLocation becomes
                // C:\Svc\Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config.
                Path = folder;
                ConfigLocation = System.IO.Path.Combine(folder, Constants.ConfigurationFile);
                ConfigTypeName = FeatureConfigurationType.Global.ToString();

                bool fStartService = false;
                if (data.InstanceData.ContainsKey(Constants.StartServiceKey))
                {
                    // bool.Parse accepts only "true" or "false" in any letter case, ignoring
                    // surrounding whitespace. Any other value throws, which ends Deploy before any
                    // step runs.
                    fStartService = bool.Parse(data.InstanceData[Constants.StartServiceKey]);
                }

                // A missing key leaves this null, and an empty value has the same effect: the
                // Deployer then creates and uses the default event source.
                string eventSourceName = null;
                if (data.InstanceData.ContainsKey(Constants.EventSourceKey))
                {
                    eventSourceName = data.InstanceData[Constants.EventSourceKey];
                }

                var deployer = new Deployer(this, serviceName, serviceDisplayName, eventSourceName, fStartService);
                deployer.Steps = deployer.CreateDeploymentSteps();
                deployer.Execute();

                // Reached only when Execute returned without throwing.
                IsDeployed = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DomainServiceFeatureInstance: Deploy failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                // A bare throw keeps the original stack trace, so the caller still sees the
                // failing step's exception after it has been traced.
                throw;
            }
        }

        [System.ComponentModel.Localizable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Does not support being localized.")]
        public override void Retract()
        {
            try
            {
                // The one-argument constructor reads the service name from the instance's own Data
                // rather than from Deploy's InstanceData, falling back to the default name when
                // none is stored.
                var deployer = new Deployer(this);
                deployer.Steps = deployer.CreateRetractSteps();
                deployer.Execute();

                IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SubscriptionsStoreServiceFeatureInstance: Retract failed due to exception: ");
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }
    }
}
