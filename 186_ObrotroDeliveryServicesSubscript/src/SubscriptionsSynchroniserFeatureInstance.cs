/*
 * Deploys and retracts the synchroniser feature while the Subscription Store Windows service is
 * held stopped, so that its configuration files are not locked during the changes. Deploy and
 * Retract follow one pattern: record the store's status while shutting it down, build a Deployer
 * and run its deployment or retract steps, set IsDeployed, and in finally restart the store only
 * if it had been running. Step failures are traced and rethrown, while restart failures are traced
 * and swallowed, so the original error is never hidden.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance
{
    public class SubscriptionsSynchroniserFeatureInstance : FeatureInstanceBase
    {
        public SubscriptionsSynchroniserFeatureInstance(
            Guid instanceId,
            Guid classId,
            Guid parentInstanceId,
            InstanceProperties data,
            bool deployed,
            IList<Obrotro.DeliveryServices.Framework.Feature.FeatureDependency> additionalDependencies) :
            base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            // Starts as Stopped, so if the shutdown call itself throws, the finally block does not
            // attempt a restart.
            ServiceControllerStatus? priorStatus = ServiceControllerStatus.Stopped;
            try
            {
                // Stop the store service to release locks on the config files:
                // otherwise, the store does not initialize - it starts, but hangs.
                priorStatus = ShutDownSubscriptionStore();

                // This check runs after the store has been stopped, so the finally block still
                // restarts the store when data is null.
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }
                var deployment = new Deployer(this);
                // Steps must be assigned before Execute, which runs them in list order.
                deployment.Steps = deployment.CreateDeploymentSteps();
                deployment.Execute();
                // Reached only when every step has run without throwing; on failure, IsDeployed
                // keeps its earlier value.
                this.IsDeployed = true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "SubscriptionsStoreSynchroniserFeatureInstance: Deploy failed due to exception: {0}",
                    e));
                throw;
            }
            finally
            {
                // Start the Store again
                if (priorStatus.HasValue && priorStatus.Value == ServiceControllerStatus.Running)
                {
                    try
                    {
                        // A restart error is traced instead of thrown, so an exception from the
                        // try block still propagates unchanged.
                        Constants.SubscriptionStoreWindowsServiceName.StartService(Constants.StartTimeoutPeriod);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(
                            "SubscriptionsStoreSynchroniserFeatureInstance: Restart of Subscription Store failed due to exception: {0}",
                            e));
                    }
                }
            }
        }

        public override void Retract()
        {
            ServiceControllerStatus? priorStatus = ServiceControllerStatus.Stopped;
            try
            {
                priorStatus = ShutDownSubscriptionStore();

                var deployment = new Deployer(this);
                deployment.Steps = deployment.CreateRetractSteps();
                deployment.Execute();
                this.IsDeployed = false;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(
                    "SubscriptionsStoreSynchroniserFeatureInstance: Retract failed due to exception: {0}",
                    e));
                throw;
            }
            finally
            {
                // Applies the same restart rule as Deploy, through a helper that also traces and
                // swallows start failures.
                if (priorStatus.HasValue && priorStatus.Value == ServiceControllerStatus.Running)
                {
                    StartSubscriptionStore();
                }
            }
        }
        
        /// <summary>
        /// Reads the store's status and, when a status is returned, shuts the service down whatever
        /// that status was, using the 30-second shutdown timeout; the prior status is returned so
        /// that callers restart only a store that was running. A null status skips the shutdown
        /// here and the restart in the callers.
        /// </summary>
        private static ServiceControllerStatus? ShutDownSubscriptionStore()
        {
            // Stop the ObrotroSubscriptionsStore service if it is on
            var priorStatus = Constants.SubscriptionStoreWindowsServiceName.GetServiceStatus();
            if (priorStatus != null)
            {
                Constants.SubscriptionStoreWindowsServiceName.ShutDownService(Constants.ShutdownTimeoutPeriod);
            }
            return priorStatus;
        }

        /// <summary>
        /// Passes the 300-second start timeout, and traces any failure without rethrowing, so it is
        /// safe to call from a finally block.
        /// </summary>
        private static void StartSubscriptionStore()
        {
            try
            {
                Constants.SubscriptionStoreWindowsServiceName.StartService(Constants.StartTimeoutPeriod);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("SubscriptionsStoreSynchroniserFeatureInstance: Restart of Subscription Store failed due to exception: ");
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }

    }
}
