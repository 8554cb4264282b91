using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    /// <summary>
    /// This is the logging class for the Dazzle Resources service.
    /// </summary>
    [LoggingConstantsClass]
    public static class DazzleResourcesLogger
    {
        #region category

        /// <summary>
        /// Category code
        /// </summary>
        [LoggingCategory("Dazzle Resources")]
        private const short Category = 2002;

        #endregion

        #region log codes

        /// <summary>
        /// These codes combine with the category code to identify each event. Keep existing values
        /// stable and add new events with new numbers.
        /// </summary>
        private const short FailedToGenerateUserStringCode = 1;
        private const short NoUserSidClaimFoundCode = 2;
        private const short WorkflowAdaptorExceptionCode = 3;
        private const short WorkflowAdaptorUnavailableCode = 4;
        private const short AutoProvisionedAppNotSubscribedCode = 5;

        #endregion

        #region public methods

        /// <summary>
        /// This event is logged whenever an exception is thrown while generating the user string.
        /// </summary>
        public static void LogFailedToGenerateUserString()
        {
            // The resource text has no placeholders, so no formatting is applied and no exception
            // is attached.
            var description = Properties.Resources.FailedToGenerateUserString;
            Logger.LogMessage(FailedToGenerateUserStringCode, Category, MessageType.Warning, null, description);
        }

        /// <summary>
        /// This event is logged whenever the current user does not have the user SID claim set.
        /// </summary>
        public static void LogNoUserSidClaimFound()
        {
            var description = Properties.Resources.NoUserSidClaimFound;
            Logger.LogMessage(NoUserSidClaimFoundCode, Category, MessageType.Warning, null, description);
        }

        /// <summary>
        /// This event is logged whenever a WF fails during processing 
        /// </summary>
        public static void LogWorkflowAdaptorException(string adaptorName, Exception exception)
        {
            // A null adaptor name is shown as "?" so the message still reads sensibly. The
            // exception itself is passed on separately to the logger.
            var description = String.Format(Properties.Resources.WorkflowAdaptorException, adaptorName ?? "?");
            Logger.LogMessage(WorkflowAdaptorExceptionCode, Category, MessageType.Warning, exception, description);
        }

        /// <summary>
        /// Logged when a workflow adaptor cannot be used. It carries no exception, only the adaptor
        /// name, with "?" standing in for null.
        /// </summary>
        public static void LogWorkflowAdaptorUnavailable(string adaptorName)
        {
            var description = String.Format(Properties.Resources.WorkflowAdaptorUnavailable, adaptorName ?? "?");
            Logger.LogMessage(WorkflowAdaptorUnavailableCode, Category, MessageType.Warning, null, description);
        }

        /// <summary>
        /// This event is logged whenever an auto-provisioned app is not subscribed
        /// </summary>
        public static void LogAutoProvisionedAppHasNotBeenSubscribedError(string applicationId)
        {
            // Unlike the adaptor methods, a null application ID is passed through as is;
            // String.Format then fills the placeholder with empty text. The method name says
            // Error, but the event is logged as a warning.
            var description = String.Format(Properties.Resources.AutoProvisionedAppHasNotBeenSubscribed, applicationId);
            Logger.LogMessage(AutoProvisionedAppNotSubscribedCode, Category, MessageType.Warning, null, description);
        }
        #endregion
    }

}
