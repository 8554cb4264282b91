using System;
using System.Collections.Generic;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Package
{
    /// <summary>
    /// Reads the typed values that packages keep in the engine's property store as text.
    /// </summary>
    internal static class PropertyStoreExtensions
    {
        /// <summary>
        /// A missing key, or text that is no boolean, reads as false.
        /// </summary>
        public static bool GetBool(this IDictionary<string, string> store, string key)
        {
            string value;
            bool result;
            return store.TryGetValue(key, out value) && bool.TryParse(value, out result) && result;
        }

        /// <summary>
        /// A missing key, or text that names no state, reads as NotInstalled.
        /// </summary>
        public static PackageState GetState(this IDictionary<string, string> store, string key)
        {
            string value;
            PackageState state;
            if (store.TryGetValue(key, out value) && Enum.TryParse(value, out state))
            {
                return state;
            }
            return PackageState.NotInstalled;
        }
    }
}
