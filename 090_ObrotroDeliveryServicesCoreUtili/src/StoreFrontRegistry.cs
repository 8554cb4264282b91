using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using WindowsRegistry;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// The local machine registry keys of the delivery services platform and of its management
    /// tools, and the named values under them. Where the machine has no registry (Registry.LocalMachine
    /// is null), the values are read and written in the registry stand-in (stubs/WindowsRegistry).
    /// </summary>
    public static class StoreFrontRegistry
    {
        public const string PlatformRegistryKeyPath = @"SOFTWARE\Obrotro\DeliveryServices";
        public const string AdminRegistryKeyPath = @"SOFTWARE\Obrotro\DeliveryServicesManagement";

        /// <summary>
        /// Opens the platform key; null when it does not exist and is only read. Writing creates it.
        /// </summary>
        public static RegistryKey GetPlatformKey(bool writable)
        {
            return OpenKey(PlatformRegistryKeyPath, writable);
        }

        public static RegistryKey GetAdministrationKey(bool writable)
        {
            return OpenKey(AdminRegistryKeyPath, writable);
        }

        /// <summary>
        /// The value of the name under the key; null when the key or the value is missing.
        /// </summary>
        public static object GetProperty(RegistryKey key, string name)
        {
            return key == null ? null : key.GetValue(name);
        }

        public static void SetProperty(RegistryKey key, string name, object value)
        {
            key.SetValue(name, value);
        }

        public static object GetPlatformProperty(string name)
        {
            return GetValue(PlatformRegistryKeyPath, name);
        }

        public static void SetPlatformProperty(string name, object value)
        {
            if (Registry.LocalMachine == null)
            {
                LocalMachineStore.SetValue(PlatformRegistryKeyPath, name, value == null ? null : value.ToString());
                return;
            }

            using (var key = GetPlatformKey(true))
            {
                SetProperty(key, name, value);
            }
        }

        public static object GetAdministrationProperty(string name)
        {
            return GetValue(AdminRegistryKeyPath, name);
        }

        /// <summary>
        /// All the values of a subkey of the platform key by name; empty when it does not exist.
        /// </summary>
        public static IDictionary<string, object> GetPlatformKeyValues(string subKeyName)
        {
            string path = PlatformRegistryKeyPath + @"\" + subKeyName;
            if (Registry.LocalMachine == null)
            {
                return LocalMachineStore.GetValueNames(path).ToDictionary(name => name, name => (object)LocalMachineStore.GetValue(path, name));
            }

            using (var key = Registry.LocalMachine.OpenSubKey(path, false))
            {
                return key == null
                    ? new Dictionary<string, object>()
                    : key.GetValueNames().ToDictionary(name => name, name => key.GetValue(name));
            }
        }

        private static object GetValue(string path, string name)
        {
            if (Registry.LocalMachine == null)
            {
                return LocalMachineStore.GetValue(path, name);
            }

            using (var key = OpenKey(path, false))
            {
                return GetProperty(key, name);
            }
        }

        private static RegistryKey OpenKey(string path, bool writable)
        {
            if (Registry.LocalMachine == null)
            {
                return null;
            }

            return writable ? Registry.LocalMachine.CreateSubKey(path) : Registry.LocalMachine.OpenSubKey(path, false);
        }
    }
}
