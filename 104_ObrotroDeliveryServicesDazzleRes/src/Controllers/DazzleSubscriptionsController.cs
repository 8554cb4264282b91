/*
 * Handles a POST that subscribes to, unsubscribes from or updates a subscription to one resource,
 * on behalf of the user in the request's claims. Subscribe checks the posted body and resource id,
 * looks up the resource, opens a subscriptions manager and stores the caller's canonical user
 * string in Username, then dispatches on the update type. The subscribe and unsubscribe paths
 * apply the posted properties to the stored record, run the workflow adaptor chain, write the
 * workflow's status and properties back, and save only when the store reports success. Each
 * failure becomes either a bare HTTP status or an XML conflict document carrying a reason.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Security.Principal;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.ModelBinders;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.DazzleResources.Subscription;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.ResourcesCommon.Web;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WING;

    /// <summary>
    /// Duration 0 with NoStore keeps subscription responses out of the output cache, so each POST
    /// reaches the action.
    /// </summary>
    [OutputCache(Duration = 0, VaryByParam = "*", NoStore = true)]
    public class DazzleSubscriptionsController : BaseMvcController, IUsernameHolder, IRequestWrapperConsumer, IRequestContentTypeHolder
    {
        /// <summary>
        /// A single tracer shared by every instance and by the static helpers below.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Read for client device info, resource lookup and workflow resource data; it is assigned
        /// from outside this class and must be set before Subscribe runs.
        /// </summary>
        public IRequestWrapper RequestWrapper { get; set; }

        /// <summary>
        /// Assigned in Subscribe before any of the Internal helpers run, because they use it as the
        /// user key for every subscriptions manager call.
        /// </summary>
        public string Username { get; set; }

        public string RequestContentType { get; set; }

        /// <summary>
        /// Routed as POST "Subscriptions". The Order values set the sequence of the claims,
        /// response-type, request-type, request-wrapper and exception-handler filters, and only the
        /// subscription-update XML request type is accepted.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post), ActionName("Subscriptions")]
        [ControllerExceptionHandler(Order = 5)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.subscriptionupdate+xml" }, Order = 3)]
        [RequestWrapperController(Order = 4)]
        [ClaimsAuthRequired(new string[] { }, Order = 1)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.subscriptionresult+xml", "application/vnd.obrotro.subscriptionconflict+xml" }, Order = 2)]
        public ActionResult Subscribe(
            [ModelBinder(typeof(SanitisedStringBinder))] string resourceId,
            [ModelBinder(typeof(XmlPostedDataModelBinder))]
                SubscriptionUpdateDto subscriptionUpdate)
        {
            // The body is checked before the resource id, so a request with both missing logs only
            // the body warning; both cases return 400.
            if (subscriptionUpdate == null || !subscriptionUpdate.IsValid())
            {
                Tracer.WriteWarning("Invalid or missing subscription properties supplied: {0}", subscriptionUpdate);
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                Tracer.WriteWarning("Missing or invalid resource id");
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            // Device info is taken from the already validated update before the resource lookup,
            // which reads RequestWrapper.
            RequestWrapper.SetClientDeviceInfo(subscriptionUpdate);

            // errorResult is non-null only when no farm was available; in that case the lookup has
            // already chosen the 503 response.
            ActionResult errorResult;
            var resource = FindSubscribeableResource(resourceId, out errorResult);
            if (errorResult != null)
            {
                return errorResult;
            }

            // A lookup that succeeds but finds nothing is a plain 404 with reason
            // "ResourceNotFound", not a conflict.
            if (resource == null)
            {
                Tracer.WriteInformation("Resource not found with internal id: {0}", resourceId);
                return NotFound("ResourceNotFound");
            }

            // The using block disposes the manager on every return below, including those reached
            // through the catch blocks.
            using (ISubscriptionsManager subscriptionsManager = GetSubscriptionsManager())
            {
                // A disabled subscription store is reported as 404 "SubscriptionsDisabled" rather
                // than as 503.
                if (!subscriptionsManager.Enabled)
                {
                    Tracer.WriteWarning("Subscriptions is disabled.");
                    return NotFound("SubscriptionsDisabled");
                }

                // This sits outside the try, so the ControllerActionException (403) thrown for an
                // empty user string is not caught by the handlers below.
                Username = GenerateCanonicalUserString();
                try
                {
                    switch (subscriptionUpdate.UpdateType)
                    {
                        case SubscriptionUpdateTypeDto.Subscribe:
                            return SubscribeInternal(subscriptionsManager, resource, subscriptionUpdate);

                        case SubscriptionUpdateTypeDto.Unsubscribe:
                            return UnsubscribeInternal(subscriptionsManager, resource, subscriptionUpdate);

                        case SubscriptionUpdateTypeDto.Update:
                            return UpdateSubscriptionInternal(subscriptionsManager, resource, subscriptionUpdate);

                        default:
                            Tracer.WriteError("Unexpected subscription update type: {0}", subscriptionUpdate.UpdateType);
                            return HttpStatus(HttpStatusCode.BadRequest);
                    }
                }
                catch (SubscriptionsDataSourceUnavailableException)
                {
                    return HttpStatus(HttpStatusCode.ServiceUnavailable);
                }
                catch (SubscriptionConflictReasonException sce)
                {
                    // A conflict thrown without a reason falls back to the general data-store
                    // reason.
                    var reason = sce.ConflictReason ?? ConflictReasons.GeneralDataStoreConflict;
                    return CreateConflictResponse(reason);
                }
                catch (WorkflowUnavailableException)
                {
                    return HttpStatus(HttpStatusCode.ServiceUnavailable);
                }
                catch (WorkflowConflictException wce)
                {
                    // Properties from the adaptor are returned to the client when present;
                    // otherwise the conflict document carries an empty list.
                    var reason = wce.Reason ?? ConflictReasons.GeneralWorkflowConflict;
                    return wce.Properties != null ?
                        CreateConflictResponse(reason, SubscriptionDataUtilities.ConvertToDtos(wce.Properties)) :
                        CreateConflictResponse(reason);
                }
                catch (WorkflowException)
                {
                    // Any other workflow failure, including non-workflow exceptions that the
                    // adaptor loop wraps, ends as 500.
                    return HttpStatus(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Subscribe path: get or create the stored record, apply the posted properties, ask the
        /// workflow for the new state, then persist that state.
        /// </summary>
        private ActionResult SubscribeInternal(ISubscriptionsManager subscriptionsManager, ResourceWrapper resource, SubscriptionUpdateDto subscriptionUpdate)
        {
            try
            {
                // If no subscription exists in backend DB create a fresh new one (equivalent to unsubscribed one).
                var subscriptionInfo =
                    subscriptionsManager.GetSubscription(Username, resource.Id) ??
                        subscriptionsManager.AddSubscription(Username, resource.Id, "unsubscribed", new SubscriptionProperties());

                // Reached only if both the lookup and the add returned null; answered as a
                // data-store conflict instead of an exception.
                if (subscriptionInfo == null)
                {
                    // Should never happen but handle gracefully rather than throwing exception
                    return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
                }

                // Posted properties go onto the stored record before the workflow call, so the
                // workflow sees the combined values through GetSubscriptionData.
                UpdateProperties(subscriptionInfo, subscriptionUpdate.Properties, subscriptionUpdate.UpdateDataMode);

                var subscriptionResult = SubscribeWorkflow(
                    GetUserData(),
                    WorkflowUtilities.GetResourceData(resource, RequestWrapper),
                    GetSubscriptionData(subscriptionInfo));

                // Status and properties come from the workflow result, not from the request; Merge
                // tells the store whether to merge these properties or replace them.
                var subscriptionUpdateData = new SubscriptionUpdateData()
                {
                    Status = subscriptionResult.Subscription.Status,
                    Properties = new SubscriptionProperties(ToDictionary(subscriptionResult.Subscription.Properties)),
                    Merge = IsMerge(subscriptionUpdate)
                };

                var operationResult = subscriptionsManager.UpdateSubscription(Username, resource.Id, subscriptionUpdateData);

                // The default label shares the Conflict branch, so any unknown result is treated
                // as a state conflict; Success is placed after it, which C# allows.
                switch (operationResult)
                {
                    case OperationResult.NotFound:
                        return CreateConflictResponse(ConflictReasons.MissingSubscription);

                    case OperationResult.Conflict:
                    default:
                        return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);

                    case OperationResult.Success:
                        // Changes are saved only here, so the not-found and conflict paths return
                        // without saving anything.
                        subscriptionsManager.SaveChanges();
                        // The client receives the workflow's ClientProperties, which may differ
                        // from the properties just stored.
                        return CreateSubscriptionResult(
                            resource.Id,
                            subscriptionInfo.SubscriptionId,
                            subscriptionResult.Subscription.Status,
                            new SubscriptionProperties(ToDictionary(subscriptionResult.ClientProperties)));
                }
            }
            catch (SubscriptionsDataConflictException sdce)
            {
                // A store-level data conflict is logged as an error and returned as the general
                // data-store conflict.
                Tracer.WriteWarning("Data conflict attempting to subscribe to resource '{0}' : {1}", resource.Id, sdce);
                SubscriptionLogger.LogDataConflictSubscribe(MessageType.Error, resource.Id, sdce);
                return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
            }
        }

        /// <summary>
        /// Applies posted properties to the in-memory record. A null list leaves it unchanged.
        /// Merge overrides keys: stored {a:[1], b:[2]} merged with posted {b:[3], c:[]} gives
        /// {a:[1], b:[3], c:[]}. Replace discards all stored keys.
        /// </summary>
        private static void UpdateProperties(SubscriptionInfo subscription, List<SubscriptionPropertyDto> properties, DataUpdateModeDto mode)
        {
            if (properties != null)
            {
                switch (mode)
                {
                    case DataUpdateModeDto.Merge:
                        var initialProperties = ToDictionary(subscription.Properties);
                        var mergeProperties = ToDictionary(properties);
                        MergeProperties(initialProperties, mergeProperties);
                        subscription.Properties = new SubscriptionProperties(initialProperties);
                        break;

                    case DataUpdateModeDto.Replace:
                        subscription.Properties = SubscriptionDataUtilities.ConvertToModel(properties);
                        break;

                    default:
                        // No catch in this class handles ArgumentException, so an unknown mode
                        // leaves the action unhandled here.
                        throw new ArgumentException("mode");
                }
            }
        }

        /// <summary>
        /// Unsubscribe path, the same as subscribe except that a missing record is a
        /// MissingSubscription conflict instead of being created.
        /// </summary>
        private ActionResult UnsubscribeInternal(ISubscriptionsManager subscriptionsManager, ResourceWrapper resource, SubscriptionUpdateDto subscriptionUpdate)
        {
            try
            {
                var subscriptionInfo = subscriptionsManager.GetSubscription(Username, resource.Id);

                if (subscriptionInfo == null)
                {
                    return CreateConflictResponse(ConflictReasons.MissingSubscription);
                }

                UpdateProperties(subscriptionInfo, subscriptionUpdate.Properties, subscriptionUpdate.UpdateDataMode);

                // Runs the same adaptor chain as subscribe, but through HandleUnsubscribe.
                var subscriptionResult = UnsubscribeWorkflow(
                    GetUserData(),
                    WorkflowUtilities.GetResourceData(resource, RequestWrapper),
                    GetSubscriptionData(subscriptionInfo));

                var subscriptionUpdateData = new SubscriptionUpdateData()
                {
                    Status = subscriptionResult.Subscription.Status,
                    Properties = new SubscriptionProperties(ToDictionary(subscriptionResult.Subscription.Properties)),
                    Merge = IsMerge(subscriptionUpdate)
                };

                var operationResult = subscriptionsManager.UpdateSubscription(Username, resource.Id, subscriptionUpdateData);

                switch (operationResult)
                {
                    case OperationResult.NotFound:
                        return CreateConflictResponse(ConflictReasons.MissingSubscription);

                    case OperationResult.Conflict:
                    default:
                        return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);

                    case OperationResult.Success:
                        subscriptionsManager.SaveChanges();
                        return CreateSubscriptionResult(
                            resource.Id,
                            subscriptionInfo.SubscriptionId,
                            subscriptionResult.Subscription.Status,
                            new SubscriptionProperties(ToDictionary(subscriptionResult.ClientProperties)));
                }
            }
            catch (SubscriptionsDataConflictException sdce)
            {
                Tracer.WriteWarning("Data conflict attempting to unsubscribe from resource '{0}' : {1}", resource.Id, sdce);
                SubscriptionLogger.LogDataConflictUnsubscribe(MessageType.Error, resource.Id, sdce);
                return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
            }
        }

        /// <summary>
        /// Property-only update: the workflow is skipped and no Status is set in the update data,
        /// so only the properties are sent to the store.
        /// </summary>
        private ActionResult UpdateSubscriptionInternal(ISubscriptionsManager subscriptionsManager, ResourceWrapper resource, SubscriptionUpdateDto subscriptionUpdate)
        {
            try
            {
                var subscriptionInfo = subscriptionsManager.GetSubscription(Username, resource.Id);

                if (subscriptionInfo == null)
                {
                    return CreateConflictResponse(ConflictReasons.MissingSubscription);
                }

                var subscriptionUpdateData = new SubscriptionUpdateData()
                {
                    Properties = SubscriptionDataUtilities.ConvertToModel(subscriptionUpdate.Properties),
                    Merge = IsMerge(subscriptionUpdate)
                };

                var operationResult = subscriptionsManager.UpdateSubscription(Username, resource.Id, subscriptionUpdateData);

                switch (operationResult)
                {
                    case OperationResult.NotFound:
                        return CreateConflictResponse(ConflictReasons.MissingSubscription);

                    case OperationResult.Conflict:
                    default:
                        return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);

                    case OperationResult.Success:
                        subscriptionsManager.SaveChanges();
                        // Reports the status read before the update and an empty property list,
                        // not the updated properties.
                        return CreateSubscriptionResult(resource.Id, subscriptionInfo.SubscriptionId, subscriptionInfo.Status);
                }
            }
            catch (SubscriptionsDataConflictException sdce)
            {
                Tracer.WriteWarning("Data conflict attempting to update properties for subscription to resource '{0}' : {1}", resource.Id, sdce);
                SubscriptionLogger.LogDataConflictUpdateSubscription(MessageType.Error, resource.Id, sdce);
                // Unlike the other two paths, a data conflict here is returned as
                // MissingSubscription.
                return CreateConflictResponse(ConflictReasons.MissingSubscription);
            }
        }

        /// <summary>
        /// Runs HandleSubscribe across the adaptor chain; the result is null only if every adaptor
        /// returned null.
        /// </summary>
        private static SubscriptionResult SubscribeWorkflow(UserData userData, ResourceData resourceData, SubscriptionData subscriptionData)
        {
            return FirstWorkflowAdaptorNonNullResult(workflowAdaptor => workflowAdaptor.HandleSubscribe(userData, resourceData, subscriptionData));
        }

        private static SubscriptionResult UnsubscribeWorkflow(UserData userData, ResourceData resourceData, SubscriptionData subscriptionData)
        {
            return FirstWorkflowAdaptorNonNullResult(workflowAdaptor => workflowAdaptor.HandleUnsubscribe(userData, resourceData, subscriptionData));
        }

        /// <summary>
        /// Tries the custom adaptors in the order they are returned, then the default adaptor, and
        /// returns the first non-null result. Any exception stops the loop. Workflow exceptions are
        /// logged and rethrown unchanged, and every other exception is wrapped in
        /// WorkflowException, so callers see only workflow exception types.
        /// </summary>
        private static TResult FirstWorkflowAdaptorNonNullResult<TResult>(Func<IWorkflowAdaptor, TResult> workflowAdaptorFunction) where TResult : class
        {
            var allAdaptors = new List<IWorkflowAdaptor>();
            // add all the custom workflow adaptors first
            allAdaptors.AddRange(WorkflowUtilities.GetWorkflowAdaptors());
            // then finally the default adaptor
            allAdaptors.Add(new DefaultWorkflowAdaptor());

            foreach (var workflowAdaptor in allAdaptors)
            {
                try
                {
                    var result = workflowAdaptorFunction.Invoke(workflowAdaptor);
                    if (result != null)
                    {
                        return result;
                    }
                }
                catch (WorkflowUnavailableException e)
                {
                    Tracer.WriteWarning("workflow engine unavailable for adaptor '{0}': {1}", workflowAdaptor.Name, e);
                    DazzleResourcesLogger.LogWorkflowAdaptorUnavailable(workflowAdaptor.Name);
                    // indicates workflow adaptor unavailable ... pass on up
                    throw;
                }
                catch (WorkflowConflictException e)
                {
                    Tracer.WriteInformation("Workflow conflict for adaptor '{0}': {1}", workflowAdaptor.Name, e);
                    // indicates the subscription is in a bad state (as determined by adaptor)
                    throw;
                }
                catch (WorkflowException we)
                {
                    Tracer.WriteError("Exception thrown by adaptor '{0}': {1}", workflowAdaptor.Name, we);
                    DazzleResourcesLogger.LogWorkflowAdaptorException(workflowAdaptor.Name, we);
                    // workflows must flow up thru here
                    throw;
                }
                catch (Exception e)
                {
                    Tracer.WriteError("workflow engine error: {0}", e);
                    DazzleResourcesLogger.LogWorkflowAdaptorException(workflowAdaptor.Name, e);
                    // Wrapping lets Subscribe's WorkflowException catch turn an unexpected adaptor
                    // error into 500.
                    throw new WorkflowException(e);
                }
            }
            // Reached only when every adaptor, including the default, returned null.
            return null;
        }

        /// <summary>
        /// Builds the workflow input from the record after UpdateProperties has run; a null
        /// property set becomes an empty immutable set.
        /// </summary>
        private static SubscriptionData GetSubscriptionData(SubscriptionInfo subscription)
        {
            return new SubscriptionData(
                subscription.SubscriptionId,
                subscription.Status,
                new ImmutableStringProperties(ToDictionary(subscription.Properties)));
        }

        /// <summary>
        /// Splits the claims principal's name into account and authority for the workflow's user
        /// data.
        /// </summary>
        private UserData GetUserData()
        {
            var claimedUser = ClaimsPrincipal.Name;
            string account, authority;
            AccessTokenConverter.ParseAcountName(claimedUser, out account, out authority);

            return new UserData(account, authority);
        }

        /// <summary>
        /// A null property set yields an empty dictionary, so callers never get null.
        /// </summary>
        private static Dictionary<string, List<string>> ToDictionary(SubscriptionProperties properties)
        {
            return properties == null ? new Dictionary<string, List<string>>() : properties.ToDictionary();
        }

        /// <summary>
        /// A later entry with the same key replaces an earlier one, and null Values become an empty
        /// list: [(k,[x]), (k,null)] gives {k:[]}. A null PropertyKey makes the Dictionary calls
        /// throw ArgumentNullException.
        /// </summary>
        private static Dictionary<string, List<string>> ToDictionary(IEnumerable<SubscriptionPropertyDto> properties)
        {
            var result = new Dictionary<string, List<string>>();
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    if (result.ContainsKey(property.PropertyKey))
                    {
                        result[property.PropertyKey] = property.Values ?? new List<string>();
                    }
                    else
                    {
                        result.Add(property.PropertyKey, property.Values ?? new List<string>());
                    }
                }
            }

            return result;
        }

        private static Dictionary<string, List<string>> ToDictionary(ImmutableStringProperties properties)
        {
            return properties == null ? new Dictionary<string, List<string>>() : properties.ToDictionary();
        }

        /// <summary>
        /// Changes initialProperties in place. Merged keys take the incoming list reference, and
        /// keys absent from mergeProperties are kept.
        /// </summary>
        private static void MergeProperties(IDictionary<string, List<string>> initialProperties, IEnumerable<KeyValuePair<string, List<string>>> mergeProperties)
        {
            foreach (var mergeProperty in mergeProperties)
            {
                if (initialProperties.ContainsKey(mergeProperty.Key))
                {
                    initialProperties[mergeProperty.Key] = mergeProperty.Value;
                }
                else
                {
                    initialProperties.Add(mergeProperty.Key, mergeProperty.Value);
                }
            }
        }

        /// <summary>
        /// True only for Merge; Replace and any other mode give false.
        /// </summary>
        private static bool IsMerge(SubscriptionUpdateDto subscriptionUpdate)
        {
            return DataUpdateModeDto.Merge.Equals(subscriptionUpdate.UpdateDataMode);
        }

        /// <summary>
        /// Returns the resource or null. errorResult is set only when farms are unavailable (503);
        /// a resource that is not found is not an error here.
        /// </summary>
        private ResourceWrapper FindSubscribeableResource(string resourceId, out ActionResult errorResult)
        {
            errorResult = null;
            try
            {
                var res = ResourceUtilities.FindResourceById(RequestWrapper, resourceId, false);
                if (res == null)
                {
                    Tracer.WriteInformation("Failed to find resource with id: {0}", resourceId);
                }

                return res;
            }
            catch (FarmUnavailableException fue)
            {
                Tracer.WriteError("No farms available: {0}", fue);
                errorResult = new HttpStatusActionResult(HttpStatusCode.ServiceUnavailable);
                return null;
            }
        }

        /// <summary>
        /// Uses an empty list, not null, so the conflict document always has a properties
        /// collection.
        /// </summary>
        private static ActionResult CreateConflictResponse(string reason)
        {
            return CreateConflictResponse(reason, new List<SubscriptionPropertyDto>());
        }

        /// <summary>
        /// The content type is one of the response types allowed by the action's attribute.
        /// </summary>
        private static ActionResult CreateConflictResponse(string reason, List<SubscriptionPropertyDto> properties)
        {
            return new XmlResult()
            {
                Data = new SubscriptionConflictDto()
                {
                    Reason = reason,
                    Properties = properties
                },
                ContentType = "application/vnd.obrotro.subscriptionconflict+xml"
            };
        }

        /// <summary>
        /// Resolves the provider on every call. An empty user string aborts the request with 403,
        /// because every store call is keyed by it.
        /// </summary>
        private string GenerateCanonicalUserString()
        {
            var provider = ServiceLocation.GetInstance<IUserStringProvider>();
            var username = provider.GetUserString(ClaimsPrincipal);
            if (string.IsNullOrEmpty(username))
            {
                Tracer.WriteError("Unable to calculate user string required for subscriptions");
                DazzleResourcesLogger.LogFailedToGenerateUserString();
                throw new ControllerActionException(HttpStatus(HttpStatusCode.Forbidden));
            }

            return username;
        }

        /// <summary>
        /// Creates a new manager on each call; the caller owns it and must dispose it, as Subscribe
        /// does with its using block.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }

        /// <summary>
        /// Used when no properties should be returned; sends an empty property set.
        /// </summary>
        private static ActionResult CreateSubscriptionResult(string resourceId, string subscriptionId, string status)
        {
            return CreateSubscriptionResult(resourceId, subscriptionId, status, new SubscriptionProperties());
        }

        /// <summary>
        /// Converts the status string to its DTO form and the properties to DTOs, then serialises
        /// the result with the subscription-result content type.
        /// </summary>
        private static ActionResult CreateSubscriptionResult(string resourceId, string subscriptionId, string status, SubscriptionProperties properties)
        {
            var subscription = new SubscriptionResultDto()
            {
                ResourceId = resourceId,
                SubscriptionId = subscriptionId,
                Status = SubscriptionDataUtilities.ConvertStatusStringToDto(status),
                Properties = SubscriptionDataUtilities.ConvertToDto(properties).Properties
            };

            return Xml(subscription, "application/vnd.obrotro.subscriptionresult+xml");
        }
    }
}
