/*
 * Picks which of a user's resources are marked for automatic provisioning and subscribes the user
 * to each one that is not yet subscribed. SubscribeAutoProvisionedResources first filters the
 * resources with one subscriptions manager, then adds each subscription through a separate,
 * freshly created manager. Each manager comes from a factory looked up through the service
 * locator. Failures while subscribing a single resource are traced and logged rather than thrown,
 * so the caller learns only whether any resource was selected.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ServiceLocator;

    public static class AutoProvisionUtilities
    {
        /// <summary>
        /// A resource qualifies for auto provisioning only when it carries this keyword.
        /// </summary>
        private const string AutoProvisionKeyword = "auto";
        
        private static readonly Tracer Tracer = TraceHelper.Tracer; 

        /// <summary>
        /// Returns true when at least one resource was selected for subscription, even if some of
        /// those subscriptions then failed, since those failures are swallowed below. It also
        /// returns true when the subscriptions database is unavailable, and false when nothing
        /// qualified or subscriptions are disabled.
        /// </summary>
        public static bool SubscribeAutoProvisionedResources(
            string username,
            Collection<ResourceWrapper> resources,
            IRequestWrapper requestWrapper)
        {
            try
            {
                List<ResourceWrapper> autoProvisionedResources = GetAutoProvisionedResources(username, resources, requestWrapper);

                foreach (ResourceWrapper autoProvisionedResource in autoProvisionedResources)
                {
                    SubscribeAutoProvisionedResource(username, autoProvisionedResource);
                }

                return autoProvisionedResources.Count > 0;
            }
            catch (SubscriptionsDataSourceUnavailableException ex)
            {
                Tracer.WriteWarning("Subscriptions database unavailable, ignoring auto provision: {0}", ex);
                // An unavailable database is treated as a success, so the caller gets true here.
                return true;
            }
        }

        private static List<ResourceWrapper> GetAutoProvisionedResources(
            string username,
            IEnumerable<ResourceWrapper> resources,
            IRequestWrapper requestWrapper)
        {
            using (var subscriptionsManager = GetSubscriptionsManager())
            {
                // With subscriptions disabled nothing is auto provisioned, so an empty list is
                // returned and the caller receives false.
                if (!subscriptionsManager.Enabled)
                {
                    return new List<ResourceWrapper>();
                }
                
                // Any existing subscription record excludes a resource, whatever its status, so a
                // resource the user has already unsubscribed from is not added again.
                var resourceIdsWithSubscriptionRecord = new HashSet<string>(subscriptionsManager.GetSubscriptions(username).Select(
                    subscription => subscription.ResourceId));

                var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();
 
                // A resource is kept only if all three hold: it has the keyword, it has no record,
                // and no workflow adaptor supports it. For example, with A (keyword, no record), B
                // (keyword, has record) and C (no keyword), only A is returned.
                return resources.Where(resource =>
                    resource.HasKeyword(AutoProvisionKeyword) &&
                    !resourceIdsWithSubscriptionRecord.Contains(resource.Id) &&
                    !WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource, requestWrapper)).ToList();
            }
        }

        private static void SubscribeAutoProvisionedResource(string username, ResourceWrapper autoProvisionedResource)
        {
            try
            {
                // Each subscription gets its own manager and its own SaveChanges, so one failed
                // resource does not stop the others from being saved.
                using (ISubscriptionsManager subscriptionsManager = GetSubscriptionsManager())
                {
                    SubscriptionInfo subscription = subscriptionsManager.AddSubscription(
                        username, 
                        autoProvisionedResource.Id,
                        "subscribed",
                        new SubscriptionProperties());
                        
                    // A null result means the subscription was not added; it is reported and
                    // nothing is saved.
                    if (subscription == null)
                    {
                        TraceAndLogAutoProvisionedAppHasNotBeenSubscribedError(autoProvisionedResource.Id, null);
                        return;
                    }

                    subscriptionsManager.SaveChanges();
                }
            }
            catch (SubscriptionsDataSourceException ex)
            {
                TraceAndLogAutoProvisionedAppHasNotBeenSubscribedError(autoProvisionedResource.Id, ex);
            }
        }
        
        private static void TraceAndLogAutoProvisionedAppHasNotBeenSubscribedError(string applicationId, Exception ex)
        {
            System.Diagnostics.Trace.TraceWarning("The auto provisioned app with id {0} has not been subscribed. Exception details: {1}",
                applicationId, ex);
                
            DazzleResourcesLogger.LogAutoProvisionedAppHasNotBeenSubscribedError(applicationId);
        }

        /// <summary>
        /// A new manager is created on every call, and the caller owns it and must dispose it.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var subscriptionsManagerFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return subscriptionsManagerFactory.Create();
        }
    }
}
