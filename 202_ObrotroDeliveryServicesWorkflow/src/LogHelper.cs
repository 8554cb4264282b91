/*
 * Holds the logging category and event identifiers for workflow integration, and wraps them in
 * methods that log an exception as an error with a fixed resource message.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Workflow
{
    [LoggingConstantsClassAttribute]
    internal class LogHelper
    {
        #region Logging Category

        /// <summary>
        /// Both logging methods use this category, so changing the value moves all their entries.
        /// </summary>
        [LoggingCategoryAttribute("Workflow Integration")]
        public static readonly short WorkflowIntegationCategory = 2601;

        #endregion

        #region Logging EventIDs

        /// <summary>
        /// These event identifiers tell the two error kinds apart within the category.
        /// </summary>
        public static readonly short SubscriptionUpdateErrorCode = 1;
        public static readonly short SubscriptionsListErrorCode = 2;

        #endregion

        #region Logging Methods

        internal static void SubscriptionUpdateError(System.Exception ex)
        {
            Logger.LogMessage(SubscriptionUpdateErrorCode, WorkflowIntegationCategory, MessageType.ERROR, ex,
                Properties.Resources.SubscriptionUpdateError);
        }
        internal static void SubscriptionsListError(System.Exception ex)
        {
            Logger.LogMessage(SubscriptionsListErrorCode, WorkflowIntegationCategory, MessageType.ERROR, ex,
                Properties.Resources.SubscriptionsListError);
        }

        #endregion
    }
}
