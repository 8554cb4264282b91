/*
 * Holds the logging category and message codes for this workflow integration, plus one helper that
 * logs an unavailable workflow. The LoggingCategory attribute gives the display name for the
 * category value.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    using System;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Workflow.NFuse.Properties;

    [LoggingConstantsClass]
    internal class LogHelper
    {
        [LoggingCategory("Nfuse Workflow Integration")]
        public readonly static short NFuseWorkflowIntegationCategory = 2652;
        
        public readonly static short SubscriptionQuestionTextMissingErrorCode = 1;

        public readonly static short SubscriptionQuestionUrlMissingErrorCode = 2;

        public readonly static short WorkflowUnavailableWarningCode = 3;

        public readonly static short WorkflowExecutionErrorCode = 4;

        public readonly static short WorkflowConflictingKeywordsWarningCode = 5;

        internal static void WorkflowUnavailableWarning(string adaptorConfigName, Exception ex)
        {
            // Logs a warning under WorkflowUnavailableWarningCode in the integration category,
            // formatting the resource text with the adaptor's configured name and the exception.
            Logger.LogMessage(LogHelper.WorkflowUnavailableWarningCode, LogHelper.NFuseWorkflowIntegationCategory, MessageType.Warning, null, string.Format(Resources.WorkflowUnavailableWarning, adaptorConfigName, ex));
        }
    }
}
