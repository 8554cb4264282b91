namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Settings;
    using Microsoft.Win32;
    using PowerShell;
    using Properties;

    /// <summary>
    /// This class is used to read from and write to the persisted service state to perist previous
    /// configuration updates and history
    /// </summary>
    public class PersistServiceState : IPersistServiceState
    {
        /// <summary>
        /// Value name to use for the last sync start time
        /// </summary>
        private const string LastStartTimeValueName = "LastStartTime";

        /// <summary>
        /// Value name to use for the last notofication time
        /// </summary>
        private const string LastNotficationTimeValueName = "LastNotifyTime";

        /// <summary>
        /// Value name to use for the last sync end time
        /// </summary>
        private const string LastEndTimeValueName = "LastEndTime";

        /// <summary>
        /// Value name to use for the last sync error message
        /// </summary>
        private const string LastErrorValueName = "LastErrorMessage";

        /// <summary>
        /// Value name to use for the last sync status
        /// </summary>
        private const string LastUpdateStatusValueName = "LastUpdateStatus";

        /// <summary>
        /// Value to use for the last sync status
        /// </summary>
        private const string LastUpdateProgressValueName = "LastUpdateProgress";

        /// <summary>
        /// Format of the base key for configuration replication in the system process registry hive
        /// </summary>
        private const string RegistryBaseKeyFormat = @"{0}\ConfigurationReplication";

        /// <summary>
        /// String to append to the configuration replication base key to obtain the path for the server keys items
        /// </summary>
        private const string RegistryServersKey = @"\Servers";

        /// <summary>
        /// String to append to the configuration replication base key to obtain the path for the cache sync states
        /// </summary>
        private const string RegistryFeaturesConfigVersionKey = @"\Features\ConfigurationVersion";

        /// <summary>
        /// The registry key path to the configuration replication args in the system process registry hive
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA2101:SpecifyMarshalingForPInvokeStringArguments", Justification = "Core Service only runs on a windows platform")]
        private static readonly string ConfigurationReplicationBaseKey = string.Format(CultureInfo.InvariantCulture, RegistryBaseKeyFormat, StoreFrontRegistry.PlatformRegistryKeyPath);

        /// <summary>
        /// The registry key path to the configuration replication servers in the system process registry hive
        /// </summary>
        private static readonly string ConfigurationServersBaseKey = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", ConfigurationReplicationBaseKey, RegistryServersKey);

        /// <summary>
        /// The registry key path to the configuration replication cache sync states in the system process registry hive
        /// </summary>
        private static readonly string ConfigurationFileHashCodeBaseKey = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", ConfigurationReplicationBaseKey, RegistryFeaturesConfigVersionKey);

        /// <summary>
        /// Tracer used for this class
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// Method to get all of the servers names stored within the persisted service configuration
        /// </summary>
        /// <returns>List object containing the names of all servers stored within the configuration service configuration</returns>
        public IList<string> GetServerNames()
        {
            List<string> serverNames = new List<string>();

            // A missing Servers key is not an error and produces an empty list.
            using (RegistryKey configurationKey = Registry.LocalMachine.OpenSubKey(ConfigurationServersBaseKey, false))
            {
                if (configurationKey != null)
                {
                    // Each subkey under Servers is one server name; these are the names passed to
                    // GetServerBaseKey.
                    serverNames.AddRange(configurationKey.GetSubKeyNames());
                }
            }

            return serverNames;
        }

        /// <summary>
        /// Method to save the time that the configuration replication process commenced
        /// </summary>
        /// <param name="lastStart">DateTime object containing the time the configuration replication process commenced</param>
        public void SetLastSyncStartTime(DateTime lastStart)
        {
            // The "o" round-trip format keeps the DateTimeKind, which ReadDateTimeSetting restores
            // through RoundtripKind.
            WriteSetting(LastStartTimeValueName, lastStart.ToString("o"), ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to save the time that the configuration replication process commenced on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="lastStart">DateTime object containing the time the configuration replication process commenced</param>
        public void SetServerLastSyncStartTime(string server, DateTime lastStart)
        {
            WriteSetting(LastStartTimeValueName, lastStart.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to read the persisted service state to get the time the configuration replication process commenced
        /// </summary>
        /// <returns>DateTime object containing the time the configuration replication process commenced</returns>
        public DateTime GetLastSyncStartTime()
        {
            return ReadDateTimeSetting(LastStartTimeValueName, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to read the persisted service state to get the time the configuration replication process commenced on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>DateTime object containing the time the configuration replication process commenced</returns>
        public DateTime GetServerLastSyncStartTime(string server)
        {
            return ReadDateTimeSetting(LastStartTimeValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to save the time that the configuration replication process completed
        /// </summary>
        /// <param name="lastEnd">DateTime object containing the time the configuration replication process completed</param>
        public void SetLastSyncEndTime(DateTime lastEnd)
        {
            WriteSetting(LastEndTimeValueName, lastEnd.ToString("o"), ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to save the time that the configuration replication process was notified of a server update
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="lastNotify">DateTime object containing the time the configuration replication process was notified of a server update</param>
        public void SetLastNotificationTime(string server, DateTime lastNotify)
        {
            WriteSetting(LastNotficationTimeValueName, lastNotify.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to read from the persisted service state the time the configuration replication process was notified of a server update
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>DateTime object containing the time the configuration replication process was notified</returns>
        public DateTime GetLastNotificationTime(string server)
        {
            // Unlike the other time reads, a missing or unparsable value gives the current time
            // rather than DateTime.MinValue.
            return ReadDateTimeSetting(LastNotficationTimeValueName, GetServerBaseKey(server), SystemTime.Now);
        }

        /// <summary>
        /// Method to save the time that the configuration replication process completed on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="lastEnd">DateTime object containing the time the configuration replication process completed</param>
        public void SetServerLastSyncEndTime(string server, DateTime lastEnd)
        {
            WriteSetting(LastEndTimeValueName, lastEnd.ToString("o"), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to read from the persisted service state the time the configuration replication process completed
        /// </summary>
        /// <returns>DateTime object containing the time the configuration replication process completed</returns>
        public DateTime GetLastSyncEndTime()
        {
            return ReadDateTimeSetting(LastEndTimeValueName, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to read from the persisted service state the time the configuration replication process completed on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>DateTime object containing the time the configuration replication process completed</returns>
        public DateTime GetServerLastSyncEndTime(string server)
        {
            return ReadDateTimeSetting(LastEndTimeValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to save the error message that occured during the configuration replication process
        /// </summary>
        /// <param name="errorMsg">String object containing the error message that may have occured during the configuration replication process</param>
        public void SetLastSyncError(string errorMsg)
        {
            WriteSetting(LastErrorValueName, errorMsg, ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to save the error message that occured during a specific server configuration replication
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="errorMsg">String object containing the error message that may have occured during the configuration replication</param>
        public void SetServerLastSyncError(string server, string errorMsg)
        {
            WriteSetting(LastErrorValueName, errorMsg, GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to read from the persisted service state the error message that may have occured during the configuration replication process
        /// </summary>
        /// <returns>String object containing the error message that may have occured during the configuration replication process</returns>
        public string GetLastSyncError()
        {
            // ReadSetting returns an empty string for a missing value, so both "never set" and
            // "cleared" come back as null here.
            string errorMessage = ReadSetting(LastErrorValueName, ConfigurationReplicationBaseKey);

            // Return null if the error message is empty to avoid the value expire of the key containing the errors
            return errorMessage != string.Empty ? errorMessage : null;
        }

        /// <summary>
        /// Method to read from the persisted service state the error message that may have occured during configuration replication on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>String object containing the error message that may have occured during the configuration replication process</returns>
        public string GetServerLastSyncError(string server)
        {
            string errorMessage = ReadSetting(LastErrorValueName, GetServerBaseKey(server));

            // Return null if the error message is empty to avoid the value expire of the key containing the errors
            return errorMessage != string.Empty ? errorMessage : null;
        }

        /// <summary>
        /// Method to save status of the configuration replication update process
        /// </summary>
        /// <param name="lastStatus">The enum object containing a status value indicating the result of the last configuration replication</param>
        public void SetLastUpdateStatus(Contract.ServiceStatus.UpdateStatus lastStatus)
        {
            WriteSetting(LastUpdateStatusValueName, lastStatus.ToString(), ConfigurationReplicationBaseKey);
        }

        /// <summary>
        /// Method to save status of the configuration replication update process on a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="lastStatus">The enum object containing a status value indicating the result of the last configuration replication</param>
        public void SetServerLastUpdateStatus(string server, Contract.ServiceStatus.UpdateStatus lastStatus)
        {
            WriteSetting(LastUpdateStatusValueName, lastStatus.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method used to write the configration replication progress on a specific server to the persisted service configuartion
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="progress">The percentage progress of the replication process</param>
        public void SetServerLastUpdateProgress(string server, int progress)
        {
            // Written as a string; it is read back with int.TryParse, and a non-number reads as 0.
            WriteSetting(LastUpdateProgressValueName, progress.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method used to read the last known or current configration replication progress of a specific server
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>The perecentage progress of the replication process</returns>
        public int GetServerLastUpdateProgress(string server)
        {
            return ReadIntegerSetting(LastUpdateProgressValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to read from the persisted service state to read the status of the configuration replication update process
        /// </summary>
        /// <returns>The enum object containing a status value indicating the result of the last configuration replication</returns>
        public Contract.ServiceStatus.UpdateStatus GetLastUpdateStatus()
        {
            // A missing or unparsable status reads as UpdateStatus.None rather than throwing.
            return ReadEnumSetting(LastUpdateStatusValueName, ConfigurationReplicationBaseKey, Contract.ServiceStatus.UpdateStatus.None);
        }

        /// <summary>
        /// Method to read from the persisted service state to read the status of the configuration replication update process
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>The enum object containing a status value indicating the result of the last configuration replication</returns>
        public Contract.ServiceStatus.UpdateStatus GetServerLastUpdateStatus(string server)
        {
            return ReadEnumSetting(LastUpdateStatusValueName, GetServerBaseKey(server), Contract.ServiceStatus.UpdateStatus.None);
        }

        /// <summary>
        /// Method to save the Level (Version) of the last successfull synchronisation
        /// </summary>
        /// <param name="lastSyncLevel">containing a Guid value indicating the result of the last configuration replication</param>
        public void SetSynchronisationLevel(Guid lastSyncLevel)
        {
            // The overall level is kept by ConfigurationLevel, not under this class's registry
            // keys, unlike the per-server level.
            ConfigurationLevel.Level = lastSyncLevel;
        }

        /// <summary>
        /// Method to save the Level (Version) of a sucessfull synchronisation to a resource
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <param name="lastSyncLevel">containing a Guid value indicating the result of the last configuration replication</param>
        public void SetServerSynchronisationLevel(string server, Guid lastSyncLevel)
        {
            // The per-server level shares ConfigurationLevel's value name but is written under the
            // server's own subkey.
            WriteSetting(ConfigurationLevel.ConfigurationLevelValueName, lastSyncLevel.ToString(), GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to get the last recorded / successfull configuration level
        /// </summary>
        /// <returns>GUID containing the value for the Configuration level</returns>
        public Guid GetSynchronisationLevel()
        {
            return ConfigurationLevel.Level;
        }

        /// <summary>
        /// Method to get the last recorded / successfull configuration level from the specified server
        /// if a valid value is not found Guid.Empty is returned.
        /// </summary>
        /// <returns>GUID containing the value for the Configuration level</returns>
        public Guid GetServerSynchronisationLevel(string server)
        {
            // A missing or malformed GUID reads as Guid.Empty.
            return ReadGuidSetting(ConfigurationLevel.ConfigurationLevelValueName, GetServerBaseKey(server));
        }

        /// <summary>
        /// Method to get the server base key reference
        /// </summary>
        /// <param name="server">The key identifier of the hostname of the server</param>
        /// <returns>The server key string</returns>
        [SuppressMessage("Microsoft.Naming", "CA2101:SpecifyMarshalingForPInvokeStringArguments", Justification = "Core Service only runs on a windows platform")]
        private static string GetServerBaseKey(string server)
        {
            // Example: server "web1" gives the Servers base key followed by "\web1"; a server name
            // containing backslashes would add extra nesting levels.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", ConfigurationServersBaseKey, @"\", server);
        }

        /// <summary>
        /// Method to write the passed setting to the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="key">Value key to store the setting in</param>
        /// <param name="value">Setting value to store</param>
        /// <param name="baseKey">The path to the registry key within the configration replication registry key</param>
        private static void WriteSetting(string key, string value, string baseKey)
        {
            // Value names are required here; an empty name would write the key's default value.
            if (string.IsNullOrEmpty(key))
            {
                var argEx = new ArgumentNullException("key", Resources.PersistServiceState_KeyValueNullMessage);
                Tracer.WriteError("ConfigurationSyncController: Exception with UpdateHostConfiguration method. {0}", argEx);
                throw argEx;
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("UpdateConfiguration: WriteServiceRegistrySetting, {0} with {1}", key, value);
            }

            // Opened writable first; CreateSubKey is only the fallback when the key does not exist
            // yet.
            RegistryKey configurationKey = Registry.LocalMachine.OpenSubKey(baseKey, true);

            try
            {
                if (configurationKey == null)
                {
                    // Creates any missing parent keys along the path in a single call.
                    configurationKey = Registry.LocalMachine.CreateSubKey(baseKey);
                }

                if (configurationKey != null)
                {
                    // Every setting is stored as REG_SZ, including times, progress, status and
                    // GUIDs, and the typed readers parse it back.
                    configurationKey.SetValue(key, value, RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                Tracer.WriteError("PersistServiceState: Exception occured with the WriteSetting method. {0}", e);
                throw;
            }
            finally
            {
                if (configurationKey != null)
                {
                    // Closed in finally so the handle is released even when SetValue throws.
                    configurationKey.Close();
                }
            }
        }

        /// <summary>
        /// Method to read the passed setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="settingValueName">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <returns>DateTime object containing the setting value</returns>
        private static DateTime ReadDateTimeSetting(string settingValueName, string baseKey)
        {
            return ReadDateTimeSetting(settingValueName, baseKey, DateTime.MinValue);
        }

        /// <summary>
        /// Method to read the passed setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="settingValueName">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <param name="defaultDate">The date time to return if the key value cannot be found</param>
        /// <returns>DateTime object containing the setting value</returns>
        private static DateTime ReadDateTimeSetting(string settingValueName, string baseKey, DateTime defaultDate)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);

            DateTime result;
            // RoundtripKind keeps the Utc/Local kind written by the "o" format; a null provider
            // means the current culture is used.
            if (!string.IsNullOrEmpty(settingValue) && DateTime.TryParse(settingValue, null, DateTimeStyles.RoundtripKind, out result))
            {
                return result;
            }

            return defaultDate;
        }

        /// <summary>
        /// Method to read the passed setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="settingValueName">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <returns>Guid object containing the setting value</returns>
        private static System.Guid ReadGuidSetting(string settingValueName, string baseKey)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);

            Guid result;
            if (!string.IsNullOrEmpty(settingValue))
            {
                try
                {
                    // A malformed string is caught and treated as Guid.Empty, so callers cannot
                    // tell a bad value from a missing one.
                    result = new Guid(settingValue);
                }
                catch 
                {
                    result = Guid.Empty;
                }

                return result;
            }

            return System.Guid.Empty;
        }

        /// <summary>
        /// Method to read the passed setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="settingValueName">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <returns>Integer object containing the setting value</returns>
        private static int ReadIntegerSetting(string settingValueName, string baseKey)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);

            int result = 0;
            if (!string.IsNullOrEmpty(settingValue))
            {
                // The TryParse result is ignored; a failed parse sets result to 0.
                int.TryParse(settingValue, out result);
            }

            return result;
        }

        /// <summary>
        /// Method to read the passed enum setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="settingValueName">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <param name="defaultValue">The default enum value to return if the setting cannot be found</param>
        /// <returns>Enum object containing the setting value</returns>
        private static T ReadEnumSetting<T>(string settingValueName, string baseKey, T defaultValue)
        {
            string settingValue = ReadSetting(settingValueName, baseKey);

            T result;
            if (!string.IsNullOrEmpty(settingValue))
            {
                try
                {
                    // Enum.Parse is case-sensitive here; an unknown name falls back to
                    // defaultValue.
                    result = (T)Enum.Parse(typeof(T), settingValue);
                }
                catch (Exception)
                {
                    return defaultValue;
                }

                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// Method to read the passed setting value from the persisted service configuration for the configration replication process
        /// </summary>
        /// <param name="key">Value key to store the setting in</param>
        /// <param name="baseKey">The base key path within the configration replication registry key</param>
        /// <returns>String object containing the setting value</returns>
        private static string ReadSetting(string key, string baseKey)
        {
            if (string.IsNullOrEmpty(key))
            {
                var argEx = new ArgumentNullException("key", Resources.PersistServiceState_KeyValueNullMessage);
                Tracer.WriteError("ConfigurationSyncController: Exception with UpdateHostConfiguration method. {0}", argEx);
                throw argEx;
            }

            string returnValue = string.Empty;

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("UpdateConfiguration: ReadServiceRegistrySetting, {0}", key);
            }

            // Opened read-only; a missing key reads as an empty string instead of an error.
            RegistryKey configurationKey = Registry.LocalMachine.OpenSubKey(baseKey, false);

            try
            {
                if (configurationKey != null)
                {
                    string[] valueNames = configurationKey.GetValueNames();

                    // Checking the value names first avoids calling GetValue on a value that is
                    // absent.
                    int keyCount = valueNames.Count(c => c == key);

                    if (keyCount > 0)
                    {
                        // Non-string registry values are turned into text through ToString.
                        returnValue = configurationKey.GetValue(key).ToString();
                    }
                }
            }
            finally
            {
                if (configurationKey != null)
                {
                    configurationKey.Dispose();
                }
            }

            return returnValue;
        }
    }
}
