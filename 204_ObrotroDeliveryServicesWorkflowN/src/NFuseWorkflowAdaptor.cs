/*
 * Connects subscription requests to a resource's workflow behavior. IsForWorkflow and
 * HandlesResource decide whether a resource takes part, and DoSubscribe and DoUnsubscribe call the
 * behavior and store its reply on the WorkflowContext. SubscribeExecuted later turns those stored
 * values into client properties and trims the saved subscription properties. The two update
 * methods ask the behavior for current states and replace matching entries in the caller's
 * subscription list in place. Subscribe and unsubscribe failures surface as
 * WorkflowUnavailableException, while state-update failures are only traced and logged.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.Workflow.Abstractions;
    using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
    using com.obrotro.wing.core;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.types;

    public class NFuseWorkflowAdaptor : WorkflowAdaptorBase, IWorkflowInlineUpdate
    {
        /// <summary>
        /// These are resource keywords: WFS makes a resource eligible in HandlesResource, and WFI
        /// makes a subscribe report subscribed instead of pending.
        /// </summary>
        public const string WorkflowEnabled = "WFS";
        public const string WorkflowImmediate = "WFI";
        /// <summary>
        /// These property keys are exchanged with the client: the question text sent back in a
        /// conflict, the redirect URL and response reason added to client properties, and the
        /// reason text read from the subscription.
        /// </summary>
        public const string SubscriptionFormText = "SubscriptionQuestionText";
        public const string SubscriptionRedirectUrl = "SubscriptionQuestionUrl";
        public const string SubscriptionReason = "SubscriptionReasonText";
        public const string SubscriptionResponseReason = "SubscriptionResponseReason";
        public const string InlineWorkflowId = "WorkflowSubscriptionId";

        /// <summary>
        /// This is the reason set on the WorkflowConflictException raised when the workflow asks a
        /// question and the subscription has no reason key.
        /// </summary>
        public const string MissingSubscriptionReasonAnswerConflictReason = "MissingSubscriptionReasonAnswer";
        
        public NFuseWorkflowAdaptor(NFuseWorkflowAdaptorConfiguration workflowAdaptorConfig)
        {
            if (null == workflowAdaptorConfig)
            {
                throw new ArgumentNullException("workflowAdaptorConfig");
            }

            // Name and Priority are set on members inherited from WorkflowAdaptorBase, and the
            // whole configuration is kept so that trace and log messages can use its name.
            this.Name = workflowAdaptorConfig.Name;
            this.Priority = workflowAdaptorConfig.Priority;
            this.Configuration = workflowAdaptorConfig;
        }

        public NFuseWorkflowAdaptorConfiguration Configuration { get; private set; }

        public override bool HandlesResource(ResourceData resource)
        {
            Behavior behavior;
            // A resource qualifies only when it is non-null, has a WORKFLOW behavior that
            // implements IMPSResourceWorkflow, lists the WFS keyword, and that behavior reports
            // workflow support; the && chain calls IsWorkflowSupported only after the other checks
            // pass.
            if (resource != null && resource.Behaviors.TryGetValue(MPSBehaviorName.WORKFLOW, out behavior))
            {
                var workflowTestBehavior = behavior as IMPSResourceWorkflow;
                return (resource.Keywords != null) &&
                    resource.Keywords.Contains(NFuseWorkflowAdaptor.WorkflowEnabled) &&
                    workflowTestBehavior != null &&
                    workflowTestBehavior.IsWorkflowSupported();
            }
            return false;
        }

        public override bool IsForWorkflow(WorkflowContext context)
        {
            bool result = HandlesResource(context.Resource);
            if (result)
            {
                TraceHelper.Tracer.WriteVerbose(
                    "NFuseFWorkflowAdaptor: '{0}' accepted subscription '{1}'", Configuration.Name, context.Subscription.Id);
            }

            return result;
        }

        public override SubscriptionResult DoSubscribe(WorkflowContext context)
        {
            string reasonText = null;

            // Only the first value of the reason property is passed on; both a missing key and a
            // key with an empty list leave reasonText null.
            if (context.Subscription.Properties.Keys.Contains(SubscriptionReason))
            {
                var properties = context.Subscription.Properties;
                if (properties[SubscriptionReason].Count > 0)
                {
                    reasonText = properties[SubscriptionReason][0];
                }
            }

            try
            {
                // Any exception from the lookup, from a cast that yields null, or from the
                // workflow call is caught below.
                var workflowBehavior = context.Resource.Behaviors[MPSBehaviorName.WORKFLOW] as IMPSResourceWorkflow;
                var response = workflowBehavior.PerformSubscriptionAction(context.Resource.RequestContext, SubscriptionAction.SUBSCRIBE, reasonText);
                // The reply is stored on the context so that HandleWorkflowForm and, later,
                // SubscribeExecuted can act on it.
                context.WorkflowQuestion = response.WorkflowQuestion;
                context.WorkflowQuestionUrl = response.WorkflowQuestionUrl;
                context.SubscriptionStatusMessage = response.StatusMessage;
                context.WorkflowSubscriptionId = response.SubscriptionId;
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteWarning(
                    "DoSubscribe: workflow for {0} not available when attempting subscribe for '{1}': {2}",
                    Configuration.Name,
                    context.Subscription.Id,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
                // The original exception reaches only the trace and the log; callers see a
                // WorkflowUnavailableException.
                throw new WorkflowUnavailableException();
            }

            // This runs after the subscribe call, so the workflow has already received the
            // SUBSCRIBE action when a missing answer raises WorkflowConflictException here.
            this.HandleWorkflowForm(context);
            
            // Status stays pending unless the resource carries WFI; for example, keywords {WFS,
            // WFI} give subscribed.
            var status = "pending";
            if (context.Resource.Keywords.Contains(WorkflowImmediate))
            {
                TraceHelper.Tracer.WriteVerbose(
                    "DoSubscribe: '{0}' setting status to subscribed immediately for resource '{1}'",
                    Configuration.Name,
                    context.Resource.Id);
                status = "subscribed";
            }

            return CreateSuccessSubscriptionResult(status, context.Subscription);
        }

        /// <summary>
        /// Post-processes a successful subscribe using the values DoSubscribe stored on the
        /// context; each step builds a new SubscriptionResult from the previous one, so their
        /// effects add up.
        /// </summary>
        public override SubscriptionResult SubscribeExecuted(
            WorkflowContext context, 
            SubscriptionResult result)
        {
            // If the workflow sent back a URL, return it so the caller can
            // redirect the user to it
            if (!string.IsNullOrWhiteSpace(context.WorkflowQuestionUrl))
            {
                TraceHelper.Tracer.WriteVerbose("SubscribeExecuted: '{0}' returning redirect url", Configuration.Name);
                result = new SubscriptionResult(
                    result.Subscription,
                    result.ClientProperties.Set(SubscriptionRedirectUrl, new List<string>() { context.WorkflowQuestionUrl }));
            }

            // Return the workflow's status message as the subscription response reason.
            if (!string.IsNullOrWhiteSpace(context.SubscriptionStatusMessage))
            {
                result = new SubscriptionResult(
                    result.Subscription, 
                    result.ClientProperties.Set(SubscriptionResponseReason, new List<string>() { context.SubscriptionStatusMessage }));
            }

            // A workflow subscription id or a workflow question strips the reason text from the
            // stored subscription properties, keeping the id and status unchanged.
            if (!string.IsNullOrWhiteSpace(context.WorkflowSubscriptionId))
            {
                SubscriptionData input = result.Subscription;
                SubscriptionData output = new SubscriptionData(input.Id, input.Status, 
                    input.Properties.RemoveKeys(SubscriptionReason));
                result = new SubscriptionResult(output, result.ClientProperties);
            }

            if (!string.IsNullOrWhiteSpace(context.WorkflowQuestion))
            {
                SubscriptionData input = result.Subscription;
                SubscriptionData output = new SubscriptionData(input.Id, input.Status,
                    input.Properties.RemoveKeys(SubscriptionReason));
                result = new SubscriptionResult(output, result.ClientProperties);
            }

            return result;
        }

        /// <summary>
        /// Raises a conflict when the workflow asked a question and the subscription has no reason
        /// key at all; an existing key, even with an empty list, lets the subscribe continue. The
        /// conflict carries the question text under SubscriptionFormText so the client can show it
        /// and resubmit with an answer.
        /// </summary>
        private void HandleWorkflowForm(WorkflowContext context)
        {
            if (!string.IsNullOrWhiteSpace(context.WorkflowQuestion))
            {
                TraceHelper.Tracer.WriteVerbose(
                    "SubscribeExecuting: '{0}' requires form question", Configuration.Name);
                var keys = context.Subscription.Properties.Keys;
                if (!keys.Contains(SubscriptionReason))
                {
                    TraceHelper.Tracer.WriteVerbose("SubscribeExecuting: '{0}' form input missing, send question", Configuration.Name);
                    var properties = new Dictionary<string, List<string>>()
                    {
                        { NFuseWorkflowAdaptor.SubscriptionFormText, new List<string> { context.WorkflowQuestion } }
                    };
                    throw new WorkflowConflictException()
                    {
                        Reason = MissingSubscriptionReasonAnswerConflictReason,
                        Properties = new ImmutableStringProperties(properties)
                    };
                }
            }
        }

        /// <summary>
        /// Unsubscribes through the workflow with no reason text and reports status unsubscribed;
        /// the reply is not used, and any failure becomes WorkflowUnavailableException after
        /// tracing and logging.
        /// </summary>
        public override SubscriptionResult DoUnsubscribe(WorkflowContext context)
        {
            try
            {
                var workflowBehavior = context.Resource.Behaviors[MPSBehaviorName.WORKFLOW] as IMPSResourceWorkflow;
                workflowBehavior.PerformSubscriptionAction(context.Resource.RequestContext, SubscriptionAction.UNSUBSCRIBE, null);
                return CreateSuccessSubscriptionResult("unsubscribed", context.Subscription);
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteWarning(
                    "DoSubscribe: workflow for {0} not available when attempting unsubscribe for '{1}': {2}",
                    Configuration.Name,
                    context.Subscription.Id,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
                throw new WorkflowUnavailableException();
            }
        }

        /// <summary>
        /// Keeps the subscription's id and properties, replaces only its status, and returns empty
        /// client properties.
        /// </summary>
        private static SubscriptionResult CreateSuccessSubscriptionResult(
            string status, SubscriptionData subscription)
        {
            var newSubscription = new SubscriptionData(
                subscription.Id, status, subscription.Properties);
            return new SubscriptionResult(newSubscription, new ImmutableStringProperties());
        }

        public void UpdateSubscriptionState(ResourceData resourceData, List<SubscriptionInfo> subscriptionInfo)
        {
            // Null or empty inputs are ignored silently, but a missing RequestContext throws
            // before the Enabled check and outside the try, so that exception reaches the caller.
            if (resourceData == null || subscriptionInfo == null || subscriptionInfo.Count == 0) return;

            if (resourceData.RequestContext == null)
            {
                throw new NullReferenceException("ResourceData.Context");
            }

            // When SubscriptionUpdater is disabled, no workflow call is made and the list is left
            // untouched.
            if (!SubscriptionUpdater.Enabled) return;

            try
            {
                TraceHelper.Tracer.WriteInformation(
                "UpdateSubscriptionState: Workflow for {0} getting update status for resource '{1}'", this.Configuration.Name, resourceData.Id);

                var workflowBehavior = resourceData.Behaviors[MPSBehaviorName.WORKFLOW] as IMPSResourceWorkflow;
                SubscriptionState response = workflowBehavior.GetSubscriptionState(resourceData.RequestContext);

                // Only the first subscription whose ResourceId equals the resource Id is
                // considered; its list slot is overwritten only when the updater reports Updated,
                // so the caller's list changes in place.
                var sInfo = subscriptionInfo.FirstOrDefault(sub => sub.ResourceId.Equals(resourceData.Id));
                if (sInfo != null)
                {
                    var updateResult = SubscriptionUpdater.Update(sInfo, response);
                    if (updateResult.SubscriptionUpdateResult == SubscriptionUpdateResult.Updated)
                        subscriptionInfo[subscriptionInfo.IndexOf(sInfo)] = updateResult.UpdatedSubscription;
                }
            }
            catch (Exception ex)
            {
                // Failures are traced and logged but not rethrown, so the list keeps whatever
                // state it had when the failure occurred.
                TraceHelper.Tracer.WriteError(
                    "UpdateSubscriptionState: workflow for {0} not available when attempting status update for resource '{1}': {2} Resources",
                    this.Configuration.Name, 
                    resourceData.Id,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);

            }
        }

        public void UpdateSubscriptionStates(List<ResourceData> resourcesData, List<SubscriptionInfo> subscriptionInfo)
        {
            if (resourcesData == null || resourcesData.Count == 0 || subscriptionInfo == null || subscriptionInfo.Count == 0) return;

            if (!SubscriptionUpdater.Enabled) return;

            try
            {
                // One GetSubscriptionStates call is made per distinct farm name, using the first
                // resource of that farm for its behavior and request context; for example,
                // resources A and B on farm F1 and C on F2 give two calls, through A and C.
                var farmNames = resourcesData.Select(res => res.FarmName).Distinct().ToList();
                foreach (var farm in farmNames)
                {
                    var currResource = resourcesData.FirstOrDefault(res => res.FarmName.Equals(farm, StringComparison.CurrentCultureIgnoreCase));

                    if (null == currResource) continue;

                    // A missing RequestContext is thrown inside the try here, so it is caught and
                    // logged, and no later farm is processed.
                    if (currResource.RequestContext == null)
                    {
                        throw new NullReferenceException("ResourceData.Context");
                    }

                    var workflowBehavior = currResource.Behaviors[MPSBehaviorName.WORKFLOW] as IMPSResourceWorkflow;
                    var subscriptionStates = workflowBehavior.GetSubscriptionStates(currResource.RequestContext);

                    foreach (var subscriptionState in subscriptionStates)
                    {
                        // Farm states whose internal name matches no supplied resource of this farm,
                        // or whose resource has no subscription, are skipped.
                        var resource = resourcesData.FirstOrDefault(res => res.FarmName.Equals(farm, StringComparison.CurrentCultureIgnoreCase) && res.InternalName.Equals(subscriptionState.InName, StringComparison.OrdinalIgnoreCase));
                        if (resource == null) continue;
                        
                        var sInfo = subscriptionInfo.FirstOrDefault(sub => sub.ResourceId.Equals(resource.Id));
                        if (sInfo == null) continue;

                        // Each state that matches a resource with a subscription replaces that
                        // subscription's list entry when the updater reports Updated.
                        var updateResult = SubscriptionUpdater.Update(sInfo, subscriptionState);
                        if (updateResult.SubscriptionUpdateResult == SubscriptionUpdateResult.Updated)
                            subscriptionInfo[subscriptionInfo.IndexOf(sInfo)] = updateResult.UpdatedSubscription;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining farms, but entries already replaced stay
                // replaced.
                TraceHelper.Tracer.WriteError(
                    "UpdateSubscriptionStates: workflow for {0} not available when attempting status update for '{1}' resources : {2}",
                    this.Configuration.Name, 
                    resourcesData.Count,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
            }
        }
    }
}
