/*
 * Records two Win32-side failures of delegated explicit authentication: each public method first
 * writes an error line to the shared tracer, then logs an event through the inherited Logger under
 * DelegatedExplicitCategory, with text taken from the Resources strings.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Win32.Properties;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Win32
{
	public class Win32Logger : ExplicitLogger
	{
		#region Properties

		// Make sure to add unique win32 offset to the messages
		private const short Win32Offset = 100;
		/// <summary>
		/// Codes are Win32Offset plus an index, giving 100 and 101; a new message would take index
		/// 2, giving 102.
		/// </summary>
		public static readonly short UserAccountAccessDeniedErrorCode = Win32Offset + 0;
		public static readonly short FailedToLookUpPasswordRestrictionsWarningCode = Win32Offset + 1;

		#endregion
		#region Public Methods

		public static void LogUserAccountAccessDenied()
		{
			ExplicitTracer.Tracer.WriteError("Failed to get user data to determine password expiry: access denied");
			Logger.LogMessage(UserAccountAccessDeniedErrorCode,
												DelegatedExplicitCategory,
												MessageType.Error,
												null,
												Resources.AccountInfoAccessDenied);
		}

		/// <summary>
		/// The raw NetUserModalsGet return value goes into both the trace text and the resource
		/// format string; the event is logged as a Warning even though it is traced as an error.
		/// </summary>
		public static void ErrorLookingUpPasswordRestrictions(int errorCode)
		{
			ExplicitTracer.Tracer.WriteError(string.Format("Failed to determine password restrictions. NetUserModalsGet() returned: {0}",
																										 errorCode));
			Logger.LogMessage(FailedToLookUpPasswordRestrictionsWarningCode,
												DelegatedExplicitCategory,
												MessageType.Warning,
												null,
												string.Format(Resources.FailedToLookupPasswordRestrictionsFormat,
																			errorCode));
		}

		#endregion
	}
}
