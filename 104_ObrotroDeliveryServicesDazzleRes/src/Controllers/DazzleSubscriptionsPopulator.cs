using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Uses the Subscription Service to supplement information obtained from Wing
    /// </summary>
    public class DazzleSubscriptionsPopulator : ResourcePopulator
    {
        /// <summary>
        /// Get or set the request wrapper
        /// This will always be the same as the one owned by the controller
        /// at any point in time but this is cleaner than having a reference to
        /// the controller.
        /// </summary>
        public IRequestWrapper RequestWrapper
        {
            // The getter is private, so only this class reads the wrapper; it is passed to the
            // workflow helpers during Populate.
            private get;
            set;
        }



        private static readonly Tracer Tracer = TraceHelper.Tracer;

        protected static readonly string SubscriptionAction = "Subscriptions";
        private const string SubscriptionQuestionUrl = "subscriptionquestionurl";
        private const string SubscriptionReasonText = "subscriptionreasontext";
        private const string SubscriptionResponseReason = "subscriptionresponsereason";

        private const string SubscriptionController = "DazzleSubscriptions";
        private const string ResourceIdRouteKey = "resourceId";

        
        /// <summary>
        /// Constructor with explicit controller name and route resolver
        /// </summary>
        /// <param name="controllerName">Name of the controller which will populate
        /// entitled resources with Webauth links. Must be same as controller for
        /// Resources.</param>
        /// <param name="routeResolver">A route resolver, declaring which routes are
        /// available.</param>
        public DazzleSubscriptionsPopulator(string controllerName, IRouteResolver routeResolver)
            : base(controllerName,  routeResolver)
        {
        }

        /// <summary>
        /// Populate Subscriptions Actions in Dto
        /// </summary>
        /// <param name="controllerContext">The controller context</param>
        /// <param name="resources">A list of resource wrappers from wing</param>
        /// <param name="resourcesDto">The full data transfer object to be filled</param>
        public override void Populate(ControllerContext controllerContext,
            List<ResourceWrapper> resources, ResourcesDto resourcesDto)
        {
            // Only SubscriptionsDataSourceUnavailableException is caught here; any other failure
            // from the manager propagates to the caller.
            try
            {
                // The manager is disposed at the end of this block, so it must not be kept beyond
                // one Populate call.
                using (ISubscriptionsManager subscriptionsManager = GetSubscriptionsManager())
                {
                    SubscriptionsStatusDto status = subscriptionsManager.Enabled 
                        ? SubscriptionsStatusDto.Enabled : SubscriptionsStatusDto.Disabled;
                    // The status is set before any subscriptions are read, so a disabled service
                    // still reports Disabled and returns without touching resources.
                    resourcesDto.SetSubscriptionsStatus(status);

                    if (subscriptionsManager.Enabled)
                    {
                        // Always add an action to all resources.
                        //
                        string subscribeUrlTemplate = ActionUrl(RouteValuesWithResourceId(SubscriptionController, SubscriptionAction, "__id__"),
                                                         CreateActionHint(SubscriptionController, SubscriptionAction));
                        foreach(ResourceDto resource in resourcesDto.Resources)
                        {
                            // If a sanitised id contained "__id__" it would not be replaced again,
                            // since Replace runs once over the template.
                            string subscribeUrl = subscribeUrlTemplate.Replace("__id__", IdSanitiser.GetSanitisedId(resource.GetId()));
                            resource.SetSubscriptionActions(new SubscriptionActionsDto {Url = subscribeUrl});
                        }

                        string username = GetUsernameFromController(controllerContext);
                        List<SubscriptionInfo> subscriptions = subscriptionsManager.GetSubscriptions(username);

                        // This runs before the lookup is built, so the lookup reflects any changes
                        // it makes to the subscriptions list.
                        WorkflowUtilities.UpdateInlineWorkflowSubscriptions(RequestWrapper, resources, subscriptions);

                        // Convert to SubscriptionDto
                        Dictionary<string, SubscriptionDto> subscriptionsLookup =
                            subscriptions != null ? subscriptions.Select<SubscriptionInfo, SubscriptionDto>(CreateSubscriptionDto).ToDictionary(
                                subscriptionDto => subscriptionDto.ResourceId) : new Dictionary<string, SubscriptionDto>();

                        // Obtain a cached set of workflow adaptors. This method avoids enumerating the(potentially large) collection of
                        // subscriptions on every resource.
                        //
                        List<IWorkflowAdaptor> workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();
                        // The predicate reuses the adaptor list fetched above for every resource
                        // rather than fetching it again.
                        Predicate<ResourceWrapper> workflowEnabledChecker = resource => 
                            WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource, RequestWrapper);

                        // Wrappers and DTOs are paired by index, so both lists must be in the same
                        // order and resourceDtos must have at least as many items as resources.
                        int count = resources.Count;
                        List<ResourceDto> resourceDtos = resourcesDto.Resources;
                        for (int i = 0; i < count; i++)
                        {
                            Populate(resources[i], resourceDtos[i], subscriptionsLookup, workflowEnabledChecker);
                        }
                    }
                }
            }
            catch (SubscriptionsDataSourceUnavailableException e)
            {
                // A warning is sufficient here: DSSUBS database is the data store of the Subscriptions
                // service. Availability is a configuration issue.
                //
                Tracer.WriteWarning("Subscriptions database unavailable: {0}", e);

                // Set SubscriptionsStatus to failure - will not be set, otherwise
                resourcesDto.SetSubscriptionsStatus(SubscriptionsStatusDto.Unavailable);
            }
        }


        /// <summary>
        /// Populate resource dto with subscriptions
        /// </summary>
        /// <param name="resourceInfo">Resource wrapper</param>
        /// <param name="resourceDto">Resource Dto</param>
        /// <param name="subscriptionsLookup">Dictionary of subscriptions info keyed on resource id</param>
        /// <param name="workflowEnabledChecker">Determines whether workflow applies to a resource</param>
        public void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto,
            Dictionary<string, SubscriptionDto> subscriptionsLookup,
            Predicate<ResourceWrapper> workflowEnabledChecker)
        {
            SubscriptionDto subscriptionDto;
            // Resources without a subscription keep whatever subscription fields they already had;
            // nothing is cleared.
            if (subscriptionsLookup.TryGetValue(resourceInfo.Id, out subscriptionDto))
            {
                resourceDto.SetSubscriptionData(new SubscriptionPropertiesDto { Properties = subscriptionDto.Properties });
                resourceDto.SetSubscriptionId(subscriptionDto.SubscriptionId);
                resourceDto.SetSubscriptionStatus(subscriptionDto.Status);
                SetPropertiesFromSubscriptionProperties(resourceDto, subscriptionDto);
            }

            // This runs after the status is set above, so a subscription found in the lookup
            // affects whether launch actions survive.
            if (!IsLaunchable(resourceInfo, resourceDto, workflowEnabledChecker))
            {
                // Clearing the launch and power-off actions is how launching is blocked; the
                // resource is still listed.
                resourceDto.SetLaunchIca(null);
                resourceDto.SetLaunchRade(null);
                resourceDto.SetMachinePowerOff(null);
            }
        }

        /// <summary>
        /// Get properties from subscription properties, and set in resourceDto
        /// </summary>
        /// <param name="resourceDto">Resource Dto</param>
        /// <param name="subscription">subscription dto</param>
        private static void SetPropertiesFromSubscriptionProperties(ResourceDto resourceDto,
            SubscriptionDto subscription)
        {
            // Null or empty properties leave the question URL, reason text and response reason
            // untouched.
            if (subscription.Properties == null || subscription.Properties.Count == 0)
            {
                return;
            }

            var questionUrl = GetKeyword(subscription.Properties, SubscriptionQuestionUrl);
            if (questionUrl != null)
            {
                resourceDto.SetSubscriptionQuestionUrl(questionUrl);
            }

            var reasonText = GetKeyword(subscription.Properties, SubscriptionReasonText);
            if (reasonText != null)
            {
                resourceDto.SetSubscriptionReasonText(reasonText);
            }

            var responseReason = GetKeyword(subscription.Properties, SubscriptionResponseReason);
            if (responseReason != null)
            {
                resourceDto.SetSubscriptionResponseReason(responseReason);
            }
        }

        /// <summary>
        /// Gets the first keyword value in the properties
        /// </summary>
        /// <param name="properties"> List of subscription properties</param>
        /// <param name="keyword">keyword to search for</param>
        /// <returns>keyword value</returns>
        private static string GetKeyword(IEnumerable<SubscriptionPropertyDto> properties, string keyword)
        {
            // Keys are lower-cased before comparison, so the keyword constants must be lower case
            // to match. Only the first value of the first matching property is used.
            return (from property in properties where property != null && property.PropertyKey != null 
                    && property.PropertyKey.ToLower() == keyword && property.Values != null 
                    && property.Values.Count > 0 select property.Values[0]).FirstOrDefault();
        }

        /// <summary>
        /// Determines if a resource is launchable, according to workflow rules.
        /// </summary>
        /// <returns>true if launchable, false otherwise</returns>
        private static bool IsLaunchable(ResourceWrapper resourceInfo, ResourceDto resourceDto,
            Predicate<ResourceWrapper> workflowEnabledChecker)
        {
            // Resources without workflow are always launchable; with workflow, launch depends on
            // the subscription status.
            return !workflowEnabledChecker(resourceInfo) || IsLaunchable(resourceDto.GetSubscriptionStatus());
        }

        /// <summary>
        /// Determines if a resource is launchable, according to workflow rules.
        /// </summary>
        /// <returns>true if launchable, false otherwise</returns>
        private static bool IsLaunchable(SubscriptionStatusDto? status)
        {
            // A missing status counts as not launchable, so a workflow resource with no
            // subscription cannot be launched.
            return status.HasValue && SubscriptionUtilities.IsLaunchable(status.Value);
        }

        /// <summary>
        /// Generates the SubscriptionsManager class.
        /// </summary>
        /// <returns>A SubscriptionManager.</returns>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }

        private static string GetUsernameFromController(ControllerContext controllerContext)
        {
            // The cast throws if the controller does not implement IUsernameHolder.
            var c = (IUsernameHolder)controllerContext.Controller;
            return c.Username;
        }

        private static Dictionary<string, object> RouteValuesWithResourceId(string controller, string action, string resourceId)
        {
            return new Dictionary<string, object>
                       {
                           {RouteValueUtilities.ControllerKey, controller},
                           {RouteValueUtilities.ActionKey, action},
                           {ResourceIdRouteKey, resourceId}
                       }; 
        }

        private static SubscriptionDto CreateSubscriptionDto(SubscriptionInfo subscriptionInfo)
        {
            SubscriptionPropertiesDto propertiesDto = SubscriptionDataUtilities.ConvertToDto(subscriptionInfo.Properties);
            // A null conversion gives null Properties, which
            // SetPropertiesFromSubscriptionProperties treats as nothing to copy.
            var propertyDtos = propertiesDto == null ? null : propertiesDto.Properties;

            return new SubscriptionDto
            {
                SubscriptionId = subscriptionInfo.SubscriptionId,
                Status = SubscriptionDataUtilities.ConvertStatusStringToDto(subscriptionInfo.Status),
                ResourceId = subscriptionInfo.ResourceId,
                Properties = propertyDtos
            };
        }
    }
}
