using System;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// One registry value to keep across upgrade: the key under HKEY_LOCAL_MACHINE, the value name and,
    /// once read, its value. Public and settable throughout so the lookup can be serialized.
    /// </summary>
    [Serializable]
    public class PreserveRegistryLookupEntry
    {
        public PreserveRegistryLookupEntry()
        {
        }

        public PreserveRegistryLookupEntry(string registryKey, string name)
        {
            RegistryKey = registryKey;
            Name = name;
        }

        public string RegistryKey { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
