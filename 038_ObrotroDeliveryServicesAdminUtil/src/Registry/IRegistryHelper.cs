using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Utils.Registry
{
    /// <summary>
    /// Provides helper methods to access registry
    /// </summary>
    public interface IRegistryHelper
    {
        /// <summary>
        /// Gets a string value for the registry setting
        /// </summary>
        /// <param name="keyPath">Registry key path</param>
        /// <param name="valueName">Name of the registry value</param>
        /// <returns>String representing the value</returns>
        string GetStringFromLocalMachine(string keyPath, string valueName);

        /// <summary>
        /// Gets an integer value for the registry setting
        /// </summary>
        /// <param name="keyPath">Registry key path</param>
        /// <param name="valueName">Name of the registry value</param>
        /// <returns>Integer representing the value; null if not found</returns>
        int? GetIntFromLocalMachine(string keyPath, string valueName);

        /// <summary>
        /// Gets a bool value for the registry setting
        /// </summary>
        /// <param name="keyPath">Registry key path</param>
        /// <param name="valueName">Name of the registry value</param>
        /// <param name="defaultValue">Value that should be returned in case of any error / registry is not present</param>
        /// <returns>Boolean representing the value</returns>
        bool GetBoolFromLocalMachine(string keyPath, string valueName, bool defaultValue);

        /// <summary>
        /// Gets a list of registry subkeys
        /// </summary>
        /// <param name="keyPath">Path of the key whose subkeys are to be obtained</param>
        /// <returns>List of sub key names</returns>
        IList<string> GetSubKeyNamesFromLocalMachine(string keyPath);

        /// <summary>
        /// Gets a list of registry value names
        /// </summary>
        /// <param name="keyPath">Path of the key whose value names are to be obtained</param>
        /// <returns>List of value names</returns>
        IList<string> GetValueNamesFromLocalMachine(string keyPath);
    }
}
