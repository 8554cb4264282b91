/*
 * Holds the reason strings for subscription conflicts, each equal to its own field name, for
 * comparing or reporting a reason as text.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models
{
    public static class ConflictReasons
    {
        /// <summary>
        /// static readonly rather than const, so other assemblies read the value at run time
        /// instead of copying it in.
        /// </summary>
        public static readonly string GeneralDataStoreConflict = "GeneralDataStoreConflict";
        public static readonly string MissingSubscription = "MissingSubscription";
        public static readonly string ConflictingSubscriptionState = "ConflictingSubscriptionState";
        public static readonly string GeneralWorkflowConflict = "GeneralWorkflowConflict";
        public static readonly string PropertiesSizeLimitExceeded = "PropertiesSizeLimitExceeded";
    }

}
