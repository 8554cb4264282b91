/*
 * Writes error-level log messages for unexpected exceptions caught in the controller. Each message
 * carries category 1003, an event code (2 for sign-in, 1 for password change), the exception and
 * localised resource text.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.ExplicitFeature.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using System;

namespace Obrotro.DeliveryServices.Authentication.ExplicitFeature.Controllers
{
    /// <summary>
    /// The constants below are the identifiers the logging attributes and Logger.LogMessage work
    /// with.
    /// </summary>
    [LoggingConstantsClassAttribute]
    internal class ExplicitLogger
    {
        [LoggingCategoryAttribute("Explicit Authentication")]
        public static readonly short ExplicitAuthenticationCategory = 1003;

        public static readonly short ChangePasswordFailedCode = 1;
        public static readonly short AuthenticateFailedCode = 2;

        internal static void AuthenticateFailed(Exception ex)
        {
            Logger.LogMessage(AuthenticateFailedCode, ExplicitAuthenticationCategory, MessageType.Error, ex,
                              Resources.AuthenticateUnexpectedExceptionErrorText);
        }

        internal static void ChangePasswordFailed(Exception ex)
        {
            Logger.LogMessage(ChangePasswordFailedCode, ExplicitAuthenticationCategory, MessageType.Error, ex,
                              Resources.ChangePasswordUnexpectedExceptionErrorText);
        }
    }
}
