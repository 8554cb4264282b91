/*
 * Reads values and key listings from HKEY_LOCAL_MACHINE. Each call opens the given subkey
 * read-only and disposes it afterward. A missing key gives null, an empty list or the caller's
 * default. Exceptions are traced through Logger and turned into null or the default rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Admin.Utils.Registry
{
    public class RegistryHelper : IRegistryHelper
    {
        public string GetStringFromLocalMachine(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        // The as cast gives null for non-string registry types, and an empty
                        // string is treated as missing. The result is therefore a non-empty string
                        // or null.
                        string value = key.GetValue(valueName) as string;
                        if (!string.IsNullOrEmpty(value))
                            return value;
                    }
                    return null;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while getting string from registry '{0}\\{1}'", keyPath, valueName);
                return null;
            }
        }

        public int? GetIntFromLocalMachine(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        // The unboxing cast succeeds only for a REG_DWORD value. A missing value
                        // (null) or another type throws, which is traced and returns null. A
                        // missing key returns null with no trace.
                        int value = (int)key.GetValue(valueName);
                        return value;
                    }
                    return null;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while getting integer from registry '{0}\\{1}'", keyPath, valueName);
                return null;
            }
        }

        public bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue)
        {
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        string value = key.GetValue(valueName) as string;
                        bool result;
                        // Only text that bool.TryParse accepts, such as "True" or "false", counts.
                        // A DWORD 1 is not a string, so it falls back to defaultValue.
                        return bool.TryParse(value, out result) ? result : defaultValue;
                    }
                    return defaultValue;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while getting boolean from registry '{0}\\{1}'", keyPath, valueName);
                return defaultValue;
            }
        }

        public IList<string> GetSubKeyNamesFromLocalMachine(string keyPath)
        {
            try
            {
                var returnKeys = new List<string>();
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        string[] subKeyNames = key.GetSubKeyNames();
                        returnKeys.AddRange(subKeyNames);
                    }
                    // A missing key gives an empty list, while an exception gives null, so callers
                    // must handle both.
                    return returnKeys;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while getting subkey names from registry '{0}'", keyPath);
                return null;
            }
        }

        public IList<string> GetValueNamesFromLocalMachine(string keyPath)
        {
            try
            {
                var returnKeys = new List<string>();
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        string[] keyValues = key.GetValueNames();
                        returnKeys.AddRange(keyValues);
                    }
                    // Same contract as the subkey listing: an empty list for a missing key, null
                    // on error.
                    return returnKeys;
                }
            }
            catch (Exception e)
            {
                Logging.Logger.TraceException(e, "Error while getting value names from registry '{0}'", keyPath);
                return null;
            }
        }
    }
}
