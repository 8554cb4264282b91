using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Obrotro.Velbelia.Common.Implementation
{
    /// <summary>
    /// Works on full key paths that start with a hive name, e.g. "HKEY_LOCAL_MACHINE\SOFTWARE\X".
    /// </summary>
    public class RegistryImp : IRegistry
    {
        /// <summary>
        ///  Gets the value of a registry entry
        ///     if the value does not exist it returns defaultValue
        /// </summary>
        /// <param name="keyName">String containing the key name</param>
        /// <param name="valueName">String containing the value to retrieve</param>
        /// <param name="defaultValue">Default value to use if key does not exist</param>
        public object GetValue(String keyName, String valueName, Object defaultValue)
        {
            // Goes straight to Registry.GetValue, which takes the full path with hive name.
            return Registry.GetValue(keyName, valueName, defaultValue);
        }

        /// <summary>
        ///  Yields each name-value pair of a present registry key.
        ///     Use with "foreach".
        /// </summary>
        /// <param name="keyName">String containing the key name</param>
        public IEnumerable<KeyValuePair<String, Object>> GetValues(String keyName)
        {
            // Body runs lazily; a bad path throws only when enumeration starts, not at the call.
            RegistryKey hive = GetHive(keyName);
            String subkey = GetSubKeyPath(keyName);
            RegistryKey key = hive.OpenSubKey(subkey);
            String[] names = key.GetValueNames();
            foreach (String name in names)
            {
                Object value = key.GetValue(name);
                yield return new KeyValuePair<String, Object>(name, value);
            }
        }


        /// <summary>
        /// Set Registry Value
        /// </summary>
        /// <param name="keyName">String containing the key name</param>
        /// <param name="valueName">String containing the name of the value to set</param>
        /// <param name="value">Object containing the value to set - Caller must use Convert.ToType to get the correct registry type</param>
        public void SetValue(string keyName, string valueName, object value)
        {
            Registry.SetValue(keyName, valueName, value);
        }

        /// <summary>
        /// Strongly typed version of SetValue
        /// </summary>
        /// <typeparam name="T">Type of the value beinng stored.</typeparam>
        /// <param name="keyName">String containing the key name</param>
        /// <param name="valueName">String containing the name of the value to set</param>
        /// <param name="value">Object containing the value to set - Caller must use Convert.ToType to get the correct registry type</param>
        public void SetValue<T>(string keyName, string valueName, T value)
        {
            // Int32, Int64, string and string[] map to DWord, QWord, String and MultiString; any
            // other type is passed as Unknown, so the registry API picks the kind.
            RegistryValueKind valueKind = RegistryValueKind.Unknown;
            if (value is Int32)
            {
                valueKind = RegistryValueKind.DWord;
            }
            else if (value is Int64)
            {
                valueKind = RegistryValueKind.QWord;
            }
            else if (value is string)
            {
                valueKind = RegistryValueKind.String;
            }
            else if (value is string[])
            {
                valueKind = RegistryValueKind.MultiString;
            }

            Registry.SetValue(keyName, valueName, value, valueKind);
        }

        /// <summary>
        /// Deletes the key and all its subkeys; failures are logged and then rethrown.
        /// </summary>
        public void DeleteKey(string key)
        {
            RegistryKey hive = GetHive(key);
            String subkey = GetSubKeyPath(key);

            try
            {
                hive.DeleteSubKeyTree(subkey);
            }
            catch (Exception e)
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, "[Registry] Failed to remove registry key {0}. {1}", key, e.Message);
                throw;
            }
        }

        /// <summary>
        /// True only when the subkey can be opened; a key that is missing gives false, while access
        /// errors are logged and rethrown.
        /// </summary>
        public bool KeyExists(string key)
        {
            RegistryKey hive = GetHive(key);
            String subkey = GetSubKeyPath(key);

            try
            {
                RegistryKey openKey = hive.OpenSubKey(subkey);
                if (openKey != null)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                VelbeliaLog.Instance.Write(
                    LogCategory.Error, "[Registry] An error occurred while checking for key {0}. {1}", key,
                    e.Message);
                throw;
            }
            return false;
        }

        /// <summary>
        /// Return a registry hive by its name. (e.g. "HKEY_LOCAL_MACHINE")
        /// Helper copied from Microsoft example
        /// http://msdn.microsoft.com/en-us/library/microsoft.win32.registry.currentuser.aspx
        /// </summary>
        /// <param name="key">Registry key.</param>
        /// <returns>The reg key.</returns>
        /// <exception cref="System.ArgumentException">key</exception>
        private static RegistryKey GetHive(string key)
        {
            // A separator at position 0 or none at all means no hive name, so the path is
            // rejected.
            int splitAt = key.IndexOf('\\');
            if (splitAt < 1)
            {
                throw new ArgumentException($"{key} is not a valid registry key path. It must contain the registry hive (e.g. 'HKEY_LOCAL_MACHINE\\SOFTWARE').");
            }
            String name = key.Substring(0, splitAt);
            // ReSharper disable UnusedVariable
            RegistryKey local_machine = Registry.LocalMachine; 
            // Matching is case-sensitive and needs the full hive name; short forms such as "HKLM"
            // are rejected.
            switch (name)
            {
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKEY_USERS":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                case "HKEY_PERFORMANCE_DATA":
                    return Registry.PerformanceData;
                case "HKEY_DYN_DATA":
                    return Registry.DynData;
                default:
                    throw new ArgumentException(key + " is not a valid registry key. '" + name + "' does not refer to a valid registry hive.");
            }
        }

        /// <summary>
        /// Gets the sub key path of a key.
        /// </summary>
        /// <param name="key">Registry key.</param>
        private static string GetSubKeyPath(string key)
        {
            int splitAt = key.IndexOf('\\');
            if (splitAt < 1)
            {
                throw new ArgumentException($"{key} is not a valid registry key path. It must contain the registry hive (e.g. 'HKEY_LOCAL_MACHINE\\SOFTWARE').");
            }
            // Returns everything after the first separator; "HKEY_CURRENT_USER\Software\A" gives
            // "Software\A".
            return key.Substring(splitAt + 1);
        }
    }
}
