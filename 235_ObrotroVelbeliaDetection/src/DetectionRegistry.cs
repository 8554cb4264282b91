using System;
using Microsoft.Win32;
using Obrotro.Velbelia.Detection;

namespace Obrotro.Velbelia.Detection
{
    /// <summary>
    /// This class implements a wrapper for a Registry object so that calls can be mocked.
    /// </summary>
    public class DetectionRegistry : IDetectionRegistry
    {
        /// <summary>
        /// Parameterless constructor for mocking.
        /// </summary>
        public DetectionRegistry()
        {
        }

        /// <summary>
        /// This methods is used when you want a new instance of a DetectionRegistry class.
        /// </summary>
        /// <returns>A new instance of a class that implements IDetectionRegistry.</returns>
        public IDetectionRegistry GetNewDetectionRegistry()
        {
            // Each call yields a fresh, unopened wrapper so every opened key gets its own RegKey
            // and can be closed on its own.
            return new DetectionRegistry();
        }

        /// <summary>
        /// Retrieves the specified subkey as read-only.
        /// </summary>
        /// <param name="path">The subkey to open.</param>
        /// <returns>The subkey requested, or null if the subkey does not exist.</returns>
        /// <exception cref="ArgumentException">path is not valid.</exception>
        /// <exception cref="ObjectDisposedException">RegistryKey is closed (closed keys cannot be accessed).</exception>
        /// <exception cref="SecurityException">The user does not have the permissions required to read the key.</exception>
        /// <exception cref="IOException">A system error occurred, for example the specified key has been marked for deletion.</exception>
        /// <exception cref="UnauthorizedAccessException">The user does not have the necessary registry rights.</exception>
        public IDetectionRegistry OpenSubKey(string path)
        {
            // The child inherits this key's hive so callers can still tell which hive a nested key
            // came from.
            DetectionRegistry subKey = (DetectionRegistry)GetNewDetectionRegistry();
            subKey.Hive = Hive;
            subKey.RegKey = RegKey.OpenSubKey(path);
            // A missing subkey comes back as null rather than as a wrapper around a null RegKey,
            // so callers test the wrapper itself.
            return subKey.RegKey == null ? null : subKey;
        }

        /// <summary>
        /// Retrieves an array of strings that contains all the subkey names.
        /// </summary>
        /// <returns>An array of strings that contains the names of the subkeys for the current instance.</returns>
        /// <exception cref="SecurityException">User does not have permissions required to read the registry key.</exception>
        /// <exception cref="UnauthorizedAccessException">The user does not have the necessary registry rights.</exception>
        public string[] GetSubKeyNames()
        {
            return RegKey.GetSubKeyNames();
        }

        /// <summary>
        /// Retrieves the value associated with the specified name.
        /// </summary>
        /// <param name="name">
        /// The name of the value to retrieve. This string is not case-sensitive.
        /// To retrieve the default value for a key, specify null or an empty string ("") or "(Default)".
        /// </param>
        /// <returns>If name is not found, returns null; otherwise, the value associated with name.</returns>
        public object GetValue(string name)
        {
            // Null, empty and "(Default)" all map to the empty name, which RegistryKey reads as
            // the key's default value.
            string valueName = name ?? string.Empty;
            if (valueName.Equals("(Default)", StringComparison.OrdinalIgnoreCase))
            {
                valueName = string.Empty;
            }
            return RegKey.GetValue(valueName);
        }

        /// <summary>
        /// Retrieves the value associated with the specified name.
        /// </summary>
        /// <param name="name">The name of the value to retrieve.</param>
        /// <param name="defaultValue">The default value to get if the name value is not found.</param>
        /// <returns>The value associated with name, or defaultValue if name is not found.</returns>
        public object GetValue(string name, object defaultValue)
        {
            // Unlike the one-argument overload, this passes the name through as given, so
            // "(Default)" is looked up as a literal value name here.
            return RegKey.GetValue(name, defaultValue);
        }

        /// <summary>
        /// Closes the RegKey. Closed keys cannot be accessed.
        /// </summary>
        /// <remarks>Closing the Registry object also flushes it to disk.</remarks>
        public void Close()
        {
            // Close tolerates a wrapper that was never opened, so it can sit in a finally block
            // unguarded.
            if (RegKey != null)
            {
                RegKey.Close();
            }
        }

        /// <summary>
        /// Opens a new RegKey that represents the requested key on the local machine.
        /// </summary>
        /// <param name="hive">The HKEY to open.</param>
        /// <returns>The requested RegKey</returns>
        public IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive)
        {
            // An empty machine name opens the hive on the local machine.
            return OpenRemoteBaseKey(hive, string.Empty);
        }

        /// <summary>
        /// Opens a new RegKey that represents the requested key on the specified remote machine.
        /// </summary>
        /// <param name="hive">The HKEY to open.</param>
        /// <param name="machineName">The machine to open the RegKey on.</param>
        /// <returns>The requested RegKey</returns>
        public IDetectionRegistry OpenRemoteBaseKey(RegistryHive hive, string machineName)
        {
            DetectionRegistry remoteKey = (DetectionRegistry)GetNewDetectionRegistry();
            remoteKey.Hive = hive;
            // The hive is recorded before the key is opened, so OpenSubKey can copy it to child
            // wrappers.
            remoteKey.RegKey = RegistryKey.OpenRemoteBaseKey(hive, machineName);
            return remoteKey;
        }

        /// <summary>
        /// Gets the RegKey used to call the static methods in the Registry class.
        /// </summary>
        public RegistryKey RegKey { get; set; }

        /// <summary>
        /// Gets the hive of the key.
        /// </summary>
        public RegistryHive Hive { get; set; }
    }
}
