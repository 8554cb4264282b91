/*
 * Holds the media type strings for the subscription XML payloads and two XML namespace strings.
 * The DTOs' XmlRoot attributes spell out the subscriptions namespace as a literal, so changing it
 * here does not change them.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class Constants
    {
        public const string SubscriptionMimetype = "application/vnd.obrotro.subscription+xml";
        public const string SubscriptionUpdateMimetype = "application/vnd.obrotro.subscriptionupdate+xml";
        public const string SubscriptionResultMimetype = "application/vnd.obrotro.subscriptionresult+xml";
        public const string SubscriptionConflictMimetype = "application/vnd.obrotro.subscriptionconflict+xml";
        public const string SubscriptionsMimetype = "application/vnd.obrotro.subscriptions+xml";
        public const string DazzleSubscriptionsNamespace = "http://obrotro.com/delivery-services/2-0/subscriptions";
        public const string DazzleEndpointsNamespace = "http://obrotro.com/dazzleservices/1-0/endpoints";
    }
}
