/*
 * Filters and checks resources against a user's subscriptions, but only for resources that a
 * workflow adaptor supports for the current request. The constructor reads once whether the
 * subscriptions manager is enabled. Both public methods consult that flag, build a workflow
 * predicate from the request, and only then query the manager by user SID. Each query creates its
 * own manager through the service locator's factory and disposes it afterwards, so no manager is
 * held between calls.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Web.Controllers;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ServiceLocator;

    public class PnaResourceSubscriptionUtilities
    {
        /// <summary>
        /// Opens a short-lived manager only to read Enabled; the flag is set only here, so it stays
        /// fixed for the lifetime of this instance.
        /// </summary>
        public PnaResourceSubscriptionUtilities()
        {
            using (var mgr = GetSubscriptionsManager())
            {
                TraceHelper.Tracer.WriteInformation(@"PnaResourcesLogic: subscriptions enabled?: {0}", mgr.Enabled);
                SubscriptionsEnabled = mgr.Enabled;
            }
        }

        public bool SubscriptionsEnabled { get; private set; }

        public IEnumerable<ResourceWrapper> GetLaunchableResources(ResourcesEnumerationResult resources, string userSid, IRequestWrapper requestWrapper)
        {
            if (resources == null)
            {
                throw new ArgumentNullException("resources");
            }

            TraceHelper.Tracer.WriteInformation(@"PnaResourcesLogic: filtering {0} resources for subscription", resources.Resources.Count);
            // When subscriptions are off, the input list is returned unfiltered and userSid is
            // never checked.
            if (!this.SubscriptionsEnabled)
            {
                return resources.Resources;
            }

            var isWorkflowResourcePredicate = GetIsWorkflowResourcePredicate(requestWrapper);

            // Resources that no workflow adaptor supports need no subscription. If none need one,
            // the list is returned as is and an empty userSid is tolerated.
            var resourcesRequiringSubscription = new HashSet<ResourceWrapper>(resources.Resources.Where(isWorkflowResourcePredicate));
            if (resourcesRequiringSubscription.Count == 0)
            {
                return resources.Resources;
            }

            // The SID becomes required only once at least one resource needs a subscription.
            if (string.IsNullOrEmpty(userSid))
            {
                throw new ArgumentOutOfRangeException("userSid");
            }

            // Only records whose status is exactly "subscribed" (ordinal, case-sensitive) count,
            // and their resource ids go into an ordinal set.
            var subscriptionInfos = new HashSet<string>(
                GetResourceSubscriptionInfos(userSid)
                    .Where(info => info.Status == "subscribed")
                    .Select(info => info.ResourceId),
                StringComparer.Ordinal);
            // Keeps a resource if it needs no subscription or its Id is subscribed. Example: A and
            // B are supported and C is not; the user has A subscribed and B with another status,
            // so the query yields A and C. This is a deferred query over resources.Resources.
            return resources.Resources.Where(resource =>
                                                   !resourcesRequiringSubscription.Contains(resource) ||
                                                   subscriptionInfos.Contains(resource.Id));
        }

        public void VerifyResourceHasSubscriptionIfRequired(ResourceWrapper resource, string userSid, IRequestWrapper requestWrapper)
        {
            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            // Unlike GetLaunchableResources, an empty SID throws here even when subscriptions are
            // disabled or the resource needs none.
            if (string.IsNullOrEmpty(userSid))
            {
                throw new ArgumentOutOfRangeException("userSid");
            }

            var isWorkflowResourcePredicate = GetIsWorkflowResourcePredicate(requestWrapper);

            if (this.SubscriptionsEnabled && isWorkflowResourcePredicate(resource))
            {
                TraceHelper.Tracer.WriteVerbose(@"PnaResourcesLogic: finding subscription for resource");
                var subscriptionInfo = GetResourceSubscriptionInfo(resource, userSid);
                TraceHelper.Tracer.WriteVerbose(@"PnaResourcesLogic: verifying subscription for resource");
                // A missing subscription record is treated the same as a status other than
                // "subscribed".
                if (subscriptionInfo == null ||
                    subscriptionInfo.Status != "subscribed")
                {
                    TraceHelper.Tracer.WriteVerbose(@"PnaResourcesLogic: resource {0} not subscribed for user sid {1}", resource.Id, userSid);
                    throw new PnaResourcesException(PnaErrorIds.AppRemovedError);
                }
            }
        }

        /// <summary>
        /// Adaptors are fetched once per call and captured by the returned lambda, so evaluating it
        /// for many resources reuses them.
        /// </summary>
        private static Func<ResourceWrapper, bool> GetIsWorkflowResourcePredicate(IRequestWrapper requestWrapper)
        {
            var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();
            return resource => WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource, requestWrapper);
        }

        private static SubscriptionInfo GetResourceSubscriptionInfo(ResourceWrapper resource, string userSid)
        {
            using (var manager = GetSubscriptionsManager())
            {
                var subscriptionInfo = manager.GetSubscription(userSid, resource.Id);
                return subscriptionInfo;
            }
        }

        private static IEnumerable<SubscriptionInfo> GetResourceSubscriptionInfos(string userSid)
        {
            using (var manager = GetSubscriptionsManager())
            {
                var subscriptions = manager.GetSubscriptions(userSid);
                return subscriptions;
            }
        }

        /// <summary>
        /// Each call returns a new manager from the located factory, and the caller disposes it.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }
    }
}
