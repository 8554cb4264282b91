/*
 * Holds the log category and message code for Integrated Windows authentication, and records a
 * successful sign-in to both the tracer and the logger.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;


namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics
{
	[LoggingConstantsClass]
	public class LogHelper
	{
		/// <summary>
		/// The category value 1010 is the one passed to Logger.LogMessage below.
		/// </summary>
		[LoggingCategory("Integrated Windows Authentication")]
		public static readonly short IntegratedWindowsAuthenticationCategory = 1010;

		/// <summary>
		/// Informational Code when authentication succeeds.
		/// </summary>
		public static Int16 SuccessfulAuthenticationInformationCode = 1;

		public static void LogAuthenticationSuccess(string user)
		{
				TraceHelper.Tracer.WriteInformation("Integrated Windows Authentication: user: {0} successfully authenticated", user);
				// The user name fills the resource format string; a null name formats as empty
				// text.
				Logger.LogMessage(LogHelper.SuccessfulAuthenticationInformationCode,
					   LogHelper.IntegratedWindowsAuthenticationCategory,
						MessageType.Information,
						null,
						string.Format(Resources.AuthenticationSucceedFormat, user));
		}
	}
}
