/*
 * Typed get and set helpers that keep subscription fields in the key-value storage of resource
 * DTOs. SubscriptionAttributeExtensions stores the subscriptions status in
 * ResourcesDto.Attributes. SubscriptionExtensions stores seven fields through ResourceDto's string
 * indexer, with one key per element name. These keys are the same strings
 * BaseSubscriptionXmlComponent uses as property names. Every getter casts the stored object: a
 * value of another type under the key throws InvalidCastException, and a stored null comes back as
 * null.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class SubscriptionAttributeExtensions
    {
        /// <summary>
        /// This is static readonly rather than const, so other assemblies read the value at run
        /// time instead of copying it in at compile time.
        /// </summary>
        public static readonly string StatusAttribute = "subscriptionsstatus";

        public static SubscriptionsStatusDto? GetSubscriptionsStatus(this ResourcesDto resourcesDto)
        {
            // Unboxes into a nullable enum. A null result becomes null, and a boxed
            // SubscriptionsStatusDto becomes its value.
            return (SubscriptionsStatusDto?)resourcesDto.Attributes.GetOrDefault(StatusAttribute);
        }

        public static void SetSubscriptionsStatus(this ResourcesDto resourcesDto, SubscriptionsStatusDto? value)
        {
            resourcesDto.Attributes[StatusAttribute] = value;
        }
    }

    public static class SubscriptionExtensions
    {
        public static readonly string SubscriptionActionsElement = "subscriptionactions";
        public static readonly string SubscriptionStatusElement = "subscriptionstatus";
        public static readonly string SubscriptionIdElement = "subscriptionid";
        public static readonly string SubscriptionDataElement = "subscriptiondata";
        public static readonly string SubscriptionQuestionUrlElement = "subscriptionquestionurl";
        public static readonly string SubscriptionReasonTextElement = "subscriptionreasontext";
        public static readonly string SubscriptionResponseReasonElement = "subscriptionresponsereason";

        public static SubscriptionActionsDto GetSubscriptionActions(this ResourceDto resourceDto)
        {
            return (SubscriptionActionsDto)resourceDto[SubscriptionActionsElement];
        }

        public static void SetSubscriptionActions(this ResourceDto resourceDto, SubscriptionActionsDto value)
        {
            resourceDto[SubscriptionActionsElement] = value;
        }

        public static SubscriptionStatusDto? GetSubscriptionStatus(this ResourceDto resourceDto)
        {
            // The nullable cast turns a stored null into null instead of throwing, and
            // HasSubscriptionDetails relies on that.
            return (SubscriptionStatusDto?)resourceDto[SubscriptionStatusElement];
        }

        public static void SetSubscriptionStatus(this ResourceDto resourceDto, SubscriptionStatusDto? value)
        {
            resourceDto[SubscriptionStatusElement] = value;
        }

        public static string GetSubscriptionId(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionIdElement];

        }

        public static void SetSubscriptionId(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionIdElement] = value;
        }

        public static SubscriptionPropertiesDto GetSubscriptionData(this ResourceDto resourceDto)
        {
            return (SubscriptionPropertiesDto)resourceDto[SubscriptionDataElement];
        }

        public static void SetSubscriptionData(this ResourceDto resourceDto, SubscriptionPropertiesDto value)
        {
            resourceDto[SubscriptionDataElement] = value;
        }

        /// <summary>
        /// Returns true only when data, id, actions and status are all non-null; question URL,
        /// reason text and response reason are not checked. The &amp;&amp; chain stops at the first
        /// null, so a resource with no data never reads the other three.
        /// </summary>
        public static bool HasSubscriptionDetails(this ResourceDto resourceDto)
        {
            return (resourceDto.GetSubscriptionData() != null && resourceDto.GetSubscriptionId() != null && resourceDto.GetSubscriptionActions()!=null && resourceDto.GetSubscriptionStatus()!=null);
        }
        /// <summary>
        /// The question URL and the two reason fields below are stored as plain strings, matching
        /// their StringValueHandler entries.
        /// </summary>
        public static string GetSubscriptionQuestionUrl(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionQuestionUrlElement];
        }

        public static void SetSubscriptionQuestionUrl(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionQuestionUrlElement] = value;
        }

        public static string GetSubscriptionReasonText(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionReasonTextElement];
        }

        public static void SetSubscriptionReasonText(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionReasonTextElement] = value;
        }

        public static string GetSubscriptionResponseReason(this ResourceDto resourceDto)
        {
            return (string)resourceDto[SubscriptionResponseReasonElement];
        }

        public static void SetSubscriptionResponseReason(this ResourceDto resourceDto, string value)
        {
            resourceDto[SubscriptionResponseReasonElement] = value;
        }
    }
}
