/*
 * Writes one VeryImportant log entry for a failed authentication, with source code 1 and category
 * 5, the resource message AuthenticationNotPossible and the given exception attached; the
 * attributes register the category name with the logging library.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.ObneZo.Properties;

namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    [LoggingConstantsClass]
    public static class ObneZoLogger
    {
        [LoggingCategory("Obrotro Authentication")]
        public static readonly short Category = 5;

        internal const short AuthenticationNotPossibleSourceCode = 1;

        public static void LogAuthenticationNotPossible(Exception exception)
        {
            Logger.LogMessage(AuthenticationNotPossibleSourceCode, Category, MessageType.VeryImportant, exception,
                              Resources.AuthenticationNotPossible);
        }
    }
}
