/*
 * Writes this component's error events to the shared logger: each method logs a MessageType.Error
 * entry under category 2502 with its own event code and a message from Resources. The XML model
 * binder uses codes 1 to 3 and the change-password controller and logic use code 4.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    [LoggingConstantsClass]
    internal class LogHelper
    {
        [LoggingCategory("Pna Protocol Support Authentication")]
        public static readonly short PnaProtocolAuthenticationCategory = 2502;
        /// <summary>
        /// Event codes are numbered within the category above, so a new code needs a value not yet
        /// used here.
        /// </summary>
        public static readonly short AdminProtocolXmlMarshallingFailureCode = 1;
        public static readonly short AdminProtocolXmlMarshallTypeErrorCode = 2;
        public static readonly short AdminProtocolXmlMarshallingErrorCode = 3;
        public static readonly short ChangePasswordErrorCode = 4;

        internal static void AdminProtocolXmlMarshallingFailure()
        {
            Logger.LogMessage(
                AdminProtocolXmlMarshallingFailureCode,
                LogHelper.PnaProtocolAuthenticationCategory,
                MessageType.Error,
                null,
                Resources.AdminProtocolMarshallingFailure);
        }

        /// <summary>
        /// Both types are dereferenced for FullName, so neither argument may be null.
        /// </summary>
        internal static void AdminProtocolXmlMarshallTypeError(
            Type expected,
            Type actual)
        {
            Logger.LogMessage(
                AdminProtocolXmlMarshallTypeErrorCode,
                LogHelper.PnaProtocolAuthenticationCategory,
                MessageType.Error,
                null,
                string.Format(
                    Resources.AdminProtocolXmlMarshallTypeError,
                    expected.FullName,
                    actual.FullName));
        }

        /// <summary>
        /// Unlike codes 1 and 2, the caught exception goes to the logger along with the resource
        /// text.
        /// </summary>
        internal static void AdminProtocolXmlMarshallingError(
            Exception ex)
        {
            Logger.LogMessage(
                AdminProtocolXmlMarshallingErrorCode,
                LogHelper.PnaProtocolAuthenticationCategory,
                MessageType.Error,
                ex,
                Resources.AdminProtocolMarshallingError);
        }

        internal static void ChangePasswordError(
            Exception ex)
        {
            Logger.LogMessage(
                ChangePasswordErrorCode,
                LogHelper.PnaProtocolAuthenticationCategory,
                MessageType.Error,
                ex,
                Resources.ChangePasswordError);
        }
    }
}
