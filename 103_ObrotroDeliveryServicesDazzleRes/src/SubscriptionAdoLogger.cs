using System;
using System.Data.Common;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo {
	/// <summary>
	/// Category and message codes identify these entries in the logging system, so changing the
	/// numbers separates new entries from existing ones.
	/// </summary>
	[LoggingConstantsClass]
	public static class SubscriptionAdoLogger {
		[LoggingCategory("Dazzle Resources SubscriptionAdo")]
		private const Int16 Category = 2010;


		#region LOGGING MESSAGE CODE CONSTANTS
		/// <summary>
		/// LOGGING MESSAGE CODE
		/// IMPORTANT: The data type must remain in lock-step with the LogMessage(messageCode, ...) messageCode parameter
		/// IMPORTANT: This will be converted to a string key. However, the constant must remain of type short
		/// </summary>

		/// <summary>
		/// Code for error of invalid or missing configuration section
		/// </summary>
		internal const short InvalidOrMissingConfigurationSectionCode = 7;
		internal const short ProblemAccessingDataSourceCode = 12;
		internal const short ProblemCreatingSubscriptionManagerFactoryCode = 14;
		#endregion

		/// <summary>
		/// Only the masked connection string goes into the message.
		/// </summary>
		public static void LogProblemAccessingDataSourceWarning(string providerName,string connectionString, Exception exception)
		{
			var message = String.Format(
				Resources.ProblemAccessingDataSource,
				providerName, 
                MaskConnectionString(connectionString));
			Logger.LogMessage(ProblemAccessingDataSourceCode, Category, MessageType.Warning, null, message);
		}

		public static void LogSubscriptionManagerFactoryCreationFailure(Exception exception)
		{
			var message = Resources.ProblemCreatingSubscriptionManagerFactory;
			Logger.LogMessage(ProblemCreatingSubscriptionManagerFactoryCode, Category, MessageType.Error, exception, message);
		}

		public static void LogInvalidOrMissingConfigurationSectionError(string sectionName)
		{
			var message = String.Format(
				Resources.MissingOrInvalidConfigurationSection,
				sectionName);
			Logger.LogMessage(
				InvalidOrMissingConfigurationSectionCode,
				Category,
				MessageType.Error,
				null,
				message);
		}

		/// <summary>
		/// Returns the connection string with any password replaced, for use in log output.
		/// </summary>
		public static string MaskConnectionString(string connectionString)
		{
			// Null or empty input is returned unchanged so callers can log it without a check.
			if (String.IsNullOrEmpty(connectionString)) {
				return connectionString;
			}
			try {
				var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
				// Both common spellings of the password key are masked. DbConnectionStringBuilder
				// matches keys without regard to case.
				foreach (var key in new[] { "Password", "Pwd" }) {
					if (builder.ContainsKey(key)) {
						builder[key] = "*****";
					}
				}
				return builder.ConnectionString;
			} catch (ArgumentException) {
				return String.Empty;
			}
		}
	}
}
