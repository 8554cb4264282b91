/*
 * Supplies event log message text from the ConfigEventLogResources resource class. Where a message
 * takes an argument, it inserts a nested error message or a comma-separated key list into the
 * resource format string.
 */
using PublicAPI.Properties;

namespace config.config
{
	public static class EventLogLocaliser
	{
		public static string GetConfigurationReloadedMessage()
		{
			return ConfigEventLogResources.ConfReloaded;
		}

		public static string GetConfigurationLoadErrorMessage()
		{
			return ConfigEventLogResources.ConfLoadError;
		}

		public static string GetConfigurationParseErrorMessage(string nestedMessage)
		{
			return string.Format(ConfigEventLogResources.ConfParseError, nestedMessage);
		}

		public static string GetPnaClientConfigurationLoadError()
		{
			return ConfigEventLogResources.PNAClientConfLoadError;
		}

		public static string GetConfigrationDuplicateKeysError(string[] duplicateKeys)
		{
			// A null array gives an empty key list here, where string.Join would otherwise throw.
			string joinedKeys = string.Join(", ", duplicateKeys ?? new string[] {});
			return string.Format(ConfigEventLogResources.ConfDuplicateEntry, joinedKeys);
		}
	}
}
