/*
 * Holds the noun shared by the Add and Remove subscriptions store cmdlets.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStoreService.Installer
{
    public static class CmdletConstants
    {
        public const string SubscriptionsStoreServiceNoun = "DSSubscriptionsStoreService";
    }
}
