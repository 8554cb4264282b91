/*
 * Gathers the registered workflow adaptors and matches them against resources. The resource data
 * passed to the adaptors is built from a resource wrapper plus the request context.
 * GetWorkflowAdaptors merges single adaptor registrations with registered adaptor collections and
 * sorts them by Priority. The inline-update methods filter that list to adaptors that can update
 * subscription state. One resource goes to the first adaptor that handles it, while a batch is
 * offered to every such adaptor. GetResourceData turns the wrapper into a ResourceData, filling
 * null text and lists with empties and copying properties into a case-insensitive dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;
using InternalAPI.MPSSourceApi;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary> Provides method to create resource data for an IDs resource.</summary>
    public static class WorkflowUtilities
    {
        public static List<IWorkflowAdaptor> GetWorkflowAdaptors()
        {
            // We have two kinds of adaptors here.
            var adaptors = new List<IWorkflowAdaptor>();

            // 1. This one is a single adaptor.
            adaptors.AddRange(ServiceLocation.GetAllInstances<IWorkflowAdaptor>());
            // 2. This one is a collection of adaptors.
            adaptors.AddRange(ServiceLocation.GetAllInstances<IWorkflowAdaptorCollection>().SelectMany(collection => collection));
            // OrderBy is ascending and stable, so the lowest Priority comes first, and ties keep
            // registration order, with single adaptors ahead of collection members.
            return adaptors.OrderBy(wfa => wfa.Priority).ToList();
        }

        public static void UpdateInlineWorkflowSubscription(IRequestWrapper requestWrapper, IEnumerable<IWorkflowAdaptor> workflowAdaptors, ResourceWrapper resource, List<SubscriptionInfo> subscriptionInfo)
        {            
            var resourceData = GetResourceData(resource, requestWrapper);


            // Only the first inline-update adaptor in priority order that handles the resource is
            // used. If none handles it, nothing is updated.
            var workflowAdaptor = GetWorkflowAdaptors().OfType<IWorkflowInlineUpdate>().ToList().FirstOrDefault(adpt => adpt.HandlesResource(resourceData));

            if (workflowAdaptor != null)
            {
                workflowAdaptor.UpdateSubscriptionState(resourceData, subscriptionInfo);
            }
        }

        public static void UpdateInlineWorkflowSubscriptions(IRequestWrapper requestWrapper, List<ResourceWrapper> resource, List<SubscriptionInfo> subscriptionInfo)
        {
            var workflowAdaptors = GetWorkflowAdaptors().OfType<IWorkflowInlineUpdate>().ToList();
            var resourceDatas = resource.Select(res => GetResourceData(res, requestWrapper)).ToList();

            // Unlike the single-resource method, every inline-update adaptor receives its own
            // handled subset. A resource handled by two adaptors reaches both, and an adaptor
            // handling none is still called with an empty list.
            foreach (var workflowAdaptor in workflowAdaptors)
            {
                var resourcesReadyForUpdate = resourceDatas.Where(res => workflowAdaptor.HandlesResource(res)).ToList();
                workflowAdaptor.UpdateSubscriptionStates(resourcesReadyForUpdate, subscriptionInfo);
            }

        }

        public static bool IsWorkflowSupported(IEnumerable<IWorkflowAdaptor> workflowAdaptors, ResourceData resourceData)
        {
            // Returns false for an empty adaptor sequence.
            return workflowAdaptors.Any(adaptor => adaptor.HandlesResource(resourceData));
        }
        public static bool IsWorkflowSupported(IEnumerable<IWorkflowAdaptor> workflowAdaptors, ResourceWrapper resource, IRequestWrapper requestWrapper)
        {
            if (resource == null)
                return false;
            return IsWorkflowSupported(workflowAdaptors, GetResourceData(resource, requestWrapper));
        }

        public static ResourceData GetResourceData(ResourceWrapper resource, IRequestWrapper requestWrapper)
        {
            // A null resource throws here, while a null requestWrapper is only an error when the
            // resource carries a workflow behavior. Otherwise the context is simply null.
            if (resource == null)
                throw new ArgumentNullException("resource");

            var behaviors = new Dictionary<string, com.obrotro.wing.core.Behavior>();
            var workflow = resource.Resource.GetWorkflow();
            if (workflow != null)
            {
                behaviors.Add(MPSBehaviorName.WORKFLOW, workflow);
                if (requestWrapper == null)
                    throw new ArgumentNullException("requestWrapper");
            }
            
            var id = resource.Id;
            var name = resource.DisplayName ?? string.Empty;
            var description = resource.Description ?? string.Empty;
            // The single resource type is wrapped in a one-element collection even when it is
            // null.
            var resourceTypes = new ReadOnlyCollection<string>(new[] { resource.ResourceType} );
            var clientTypes = new ReadOnlyCollection<string>(resource.ClientTypes??new string[]{});
            var keywords = new ReadOnlyCollection<string>(resource.Keywords ?? new string[] { });
            var properties = new ImmutableStringProperties(ToCaseInsensitiveDictionary(resource.Properties));
            var dataSource = resource.Resource.GetNameOfSource();
            var dataSourceId = resource.Resource.GetIdAtSource();
            var context = requestWrapper == null ? null : requestWrapper.Context;
            return new ResourceData(id, name, description, resourceTypes, clientTypes, keywords, properties, behaviors, dataSource, dataSourceId, context);
        }

        /// <summary>
        /// Keys that differ only by case are merged. For example, "Sso"=[a] followed by "SSO"=[b]
        /// gives one entry under "Sso" with [a,b], with values in name-enumeration order.
        /// </summary>
        private static Dictionary<string, List<string>> ToCaseInsensitiveDictionary(PublicAPI.coreapi.PropertyValues propertyValues)
        {
            if (propertyValues == null)
            {
                // The empty dictionary for null input uses the default comparer, not the
                // case-insensitive one.
                return new Dictionary<string, List<string>>();
            }
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var name in propertyValues.GetPropertyNames())
            {
                List<string> value;
                if (!result.TryGetValue(name, out value))
                {
                    value = new List<string>();
                    result[name] = value;
                }
                value.AddRange(propertyValues.GetPropertyValues(name));
            }
            return result;
        }
    }
}
