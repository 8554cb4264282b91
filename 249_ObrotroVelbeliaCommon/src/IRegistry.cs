/*
 * Contract for reading, enumerating, writing and deleting registry values and keys. RegistryImp
 * expects every key name to begin with a hive name.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.Velbelia.Common
{
    public interface IRegistry
    {
        object GetValue(String keyName, String valueName, Object defaultValue);

        IEnumerable<KeyValuePair<String, Object>> GetValues(String keyName);

        void SetValue(string keyName, string valueName, object value);

        void SetValue<T>(string keyName, string valueName, T value);

        void DeleteKey(string keyName);

        bool KeyExists(string key);
    }
}
