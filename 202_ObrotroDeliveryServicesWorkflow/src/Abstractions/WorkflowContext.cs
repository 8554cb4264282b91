/*
 * Mutable set of fields shared by the hooks of one subscribe or unsubscribe call; the handlers
 * fill only user, resource and subscription.
 */
using Obrotro.DeliveryServices.DazzleResources.Workflow;

namespace Obrotro.DeliveryServices.Workflow.Abstractions
{
    public class WorkflowContext
    {
        public UserData UserData;
        public ResourceData Resource;
        public SubscriptionData Subscription;

        public string WorkflowQuestion;
        public string WorkflowQuestionUrl;

        public string SubscriptionStatusMessage;
        public string WorkflowSubscriptionId;
    }
}
