using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Workflow.Abstractions;

namespace Obrotro.DeliveryServices.Workflow.Abstractions
{
    /// <summary>
    /// Interface to perform operations defined by a Workflow Adapter
    /// </summary>
    public interface IWorkflowExecutor
    {
        /// <summary>
        /// Performs initial checks to determine if workflow extensions must be executed for the specified resource
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <returns>True if the Workflow functions are to be invoked</returns>
        bool IsForWorkflow(WorkflowContext context);

        /// <summary>
        /// Called if the Workflow functions will be invoked, before the Subscription operation takes place
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <remarks>Use this extension point if you need to pre-process any data before Subscription</remarks>
        void SubscribeExecuting(WorkflowContext context);

        /// <summary>
        /// Performs Subscription for the specified Subscription and Resource
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <returns>Result of the post-processing that takes place during subscription</returns>
        SubscriptionResult DoSubscribe(WorkflowContext context);

        /// <summary>
        /// Called after the Subscription operation
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <param name="result">Result of Subscription operation</param>
        SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result);

        /// <summary>
        /// Called if the Workflow functions will be invoked, before the Unsubscribe operation takes place
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        void UnsubscribeExecuting(WorkflowContext context);

        /// <summary>
        /// Removes a subscription from a specified resource
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <returns>Result of the post-processing that takes place during unsubscription</returns>
        SubscriptionResult DoUnsubscribe(WorkflowContext context);

        /// <summary>
        /// Called after the Unsubscribe operation
        /// </summary>
        /// <param name="context">Workflow-related data provided by the Workflow integration module</param>
        /// <param name="result">Result of Unsubscribe operation</param>
        SubscriptionResult UnsubscribeExecuted(WorkflowContext context, SubscriptionResult result);
    }
}
