/*
 * Logs the missing-config-URL error under the "Pna Redirect" category, using the localised message
 * text.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    using MessageType = Obrotro.DeliveryServices.Logging.Common.MessageType;

    [LoggingConstantsClassAttribute]
    public static class PnaRedirectionLogger
    {
        [LoggingCategoryAttribute("Pna Redirect")]
        private const short PnaRedirectCategory = 2501;

        private const short missingConfigUrlValue = 1;

        public static void MissingConfigUrlValue()
        {
            string messageText = PnaRedirectLocaliser.GetMissingConfigUrlMessage();
            // Sends message id 1 in category 2501 at ERROR severity, passing null for the fourth
            // argument.
            Logger.LogMessage(missingConfigUrlValue, PnaRedirectCategory, MessageType.ERROR, null, messageText);
        }
    }
}
