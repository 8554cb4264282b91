/*
 * String constants for error reasons; each value is spelled exactly like its constant's name.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public class ErrorReasons
    {
        public const string SubscriptionStatusInvalid = "SubscriptionStatusInvalid";
        public const string SubscriptionStatusUnknown = "SubscriptionStatusUnknown";
        public const string SubscriptionsDisabled = "SubscriptionsDisabled";
    }
}
