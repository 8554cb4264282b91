/*
 * Runs subscribe and unsubscribe requests through a fixed sequence of overridable hooks.
 * HandleSubscribe and HandleUnsubscribe reject null arguments, put them into a new WorkflowContext
 * and ask IsForWorkflow whether to continue. If so, they call the Executing hook, then the Do
 * step, then the Executed hook, passing the same context to each so the hooks can share data
 * through it. By default every hook does nothing or passes its input through, and HandlesResource
 * returns false, so no hook runs until a subclass overrides HandlesResource or IsForWorkflow.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Workflow;

namespace Obrotro.DeliveryServices.Workflow.Abstractions
{
    public class WorkflowAdaptorBase : IWorkflowAdaptor, IWorkflowExecutor
    {
        public string Name { get; protected set; }
        public int Priority { get; protected set; }

        public WorkflowAdaptorBase()
        {
            // GetType returns the runtime type, so each subclass gets its own full type name
            // unless it assigns Name itself.
            Name = this.GetType().FullName;
        }

        public SubscriptionResult HandleSubscribe(UserData user,
                                                  ResourceData resource,
                                                  SubscriptionData subscription)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (resource == null) throw new ArgumentNullException(nameof(resource));
            if (subscription == null) throw new ArgumentNullException(nameof(subscription));

            var context = new WorkflowContext
            {
                UserData = user,
                Resource = resource,
                Subscription = subscription
            };

            // Returns null before any hook runs when the adaptor does not take this resource.
            if (!IsForWorkflow(context))
                return null;

            SubscribeExecuting(context);
            var result = DoSubscribe(context);
            // The caller receives whatever the Executed hook returns; by default that is
            // DoSubscribe's result unchanged, which is null unless overridden.
            return SubscribeExecuted(context, result);
        }

        public SubscriptionResult HandleUnsubscribe(UserData user,
                                                    ResourceData resource,
                                                    SubscriptionData subscription)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            if (resource == null) throw new ArgumentNullException(nameof(resource));
            if (subscription == null) throw new ArgumentNullException(nameof(subscription));

            var context = new WorkflowContext
            {
                UserData = user,
                Resource = resource,
                Subscription = subscription
            };

            if (!IsForWorkflow(context))
                return null;

            UnsubscribeExecuting(context);
            var result = DoUnsubscribe(context);
            return UnsubscribeExecuted(context, result);
        }

        public virtual bool HandlesResource(ResourceData resource)
        {
            return false;
        }

        public virtual bool IsForWorkflow(WorkflowContext context)
        {
            // A null context or resource yields false rather than an exception.
            return context != null && context.Resource != null && HandlesResource(context.Resource);
        }

        public virtual void SubscribeExecuting(WorkflowContext context)
        {
        }

        public virtual SubscriptionResult DoSubscribe(WorkflowContext context)
        {
            return null;
        }

        public virtual SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result)
        {
            return result;
        }

        public virtual void UnsubscribeExecuting(WorkflowContext context)
        {
        }

        public virtual SubscriptionResult DoUnsubscribe(WorkflowContext context)
        {
            return null;
        }

        public virtual SubscriptionResult UnsubscribeExecuted(WorkflowContext context, SubscriptionResult result)
        {
            return result;
        }
    }
}
