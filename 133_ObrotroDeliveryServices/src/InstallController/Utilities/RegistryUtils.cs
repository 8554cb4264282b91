/*
 * Wraps registry work for the installer. It backs up and restores keys by running regedit.exe as a
 * child process and waiting for it to exit, and it reads install and repository paths from the
 * platform key. It also copies named values under HKEY_LOCAL_MACHINE out to a lookup and back:
 * ReadRegistryValues fills each entry's Value, and WriteRegistryValues writes those values back,
 * so one lookup object carries the data between the two calls.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    internal static class RegistryUtils
    {
        private const string RegeditProcessName = "regedit.exe";

        public static void ExportKey(string regKey, string backupPath)
        {
            Process process = new Process();
            try
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Regedit's /e switch writes the key to the backup file. Quotes are stripped from
                // both inputs before each is wrapped in quotes, so C:\a "b".reg becomes "C:\a
                // b.reg" and the argument string stays well formed.
                process = Process.Start(RegeditProcessName, string.Format("/e \"{0}\" \"{1}\"", StripQuotes(backupPath), StripQuotes(regKey)));
                if (process != null)
                {
                    // Blocking here means the export has finished by the time the method returns.
                    process.WaitForExit();
                }
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        public static void ImportKey(string backupPath)
        {
            Process process = new Process();
            try
            {
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The /s switch imports the file silently, and the method waits for regedit to
                // exit before returning.
                process = Process.Start(RegeditProcessName, String.Format("/s /c \"{0}\"", StripQuotes(backupPath)));
                if (process != null) process.WaitForExit();
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        private static string StripQuotes(string value)
        {
            // A null value passes through unchanged instead of throwing.
            return value == null ? null : value.Replace("\"", string.Empty);
        }

        public static string GetFrameworkInstallLocation()
        {
            string dataVal;
            using (var platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                dataVal = StoreFrontRegistry.GetProperty(platformKey, "InstallDir") as string;
            }

            // This path is also taken when InstallDir holds a non-string value, because the
            // as-cast yields null.
            if (dataVal == null)
            {
                throw new NullReferenceException(string.Format("Unable to locate framework install path '{0}' in the registry.", "DirectoryPath"));
            }
            return dataVal;
        }
        /// <summary>
        /// Reads the same InstallDir value as GetFrameworkInstallLocation, so both methods return
        /// the same path.
        /// </summary>
        public static string GetPackagesLocation()
        {
            string dataVal;

            using (var platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
               dataVal = StoreFrontRegistry.GetProperty(platformKey, "InstallDir") as string;
            }

            if (dataVal == null)
            {
                throw new NullReferenceException(string.Format("Unable to locate framework install path '{0}' in the registry.", "DirectoryPath"));
            }
            return dataVal;
        }
        public static string GetFrameworkRepositoryPath()
        {
            string result;
            using (var platformRegKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                using (var key = platformRegKey.OpenSubKey("FrameworkControllerData"))
                {
                    result = StoreFrontRegistry.GetProperty(key, "DirectoryPath") as string;
                }
            }

            if (result == null)
            {
                throw new NullReferenceException(string.Format("Unable to locate framework repository path '{0}' in the registry.", "DirectoryPath"));
            }

            return result;
        }
        internal static void ReadRegistryValues(PreserveRegistryLookup lookup)
        {
            // Keys are resolved under HKEY_LOCAL_MACHINE. When a key is missing, that entry's
            // Value keeps whatever it held before.
            foreach (PreserveRegistryLookupEntry entry in lookup)
            {
                using (var key = Registry.LocalMachine.OpenSubKey(entry.RegistryKey))
                {
                    if (key != null)
                    {
                        // A value that is not a string is stored as null.
                        entry.Value = StoreFrontRegistry.GetProperty(key, entry.Name) as string;                        
                    }
                }
            }
        }

        /// <summary>
        /// With the exception of the version number key, the MSI will restore the preserved keys after upgrade
        /// </summary>
        /// <param name="lookup"></param>
        internal static void WriteRegistryValues(PreserveRegistryLookup lookup)
        {
            foreach (PreserveRegistryLookupEntry entry in lookup)
            {
                // write entry to new registry
                WriteRegistryValue(entry.RegistryKey, entry.Name, entry.Value);
            }
        }

        internal static void WriteRegistryValue(string registryKey, string name, string registryValue)
        {
            // The key is opened writable. If it does not exist, nothing is written and no key is
            // created.
            using (var key = Registry.LocalMachine.OpenSubKey(registryKey, true))
            {
                if (key != null)
                {
                    StoreFrontRegistry.SetProperty(key, name, registryValue);
                }
            }
        }
    }
}
