using System;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Localisation.Properties;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Aggregate resource manager the combines the outputs of other resource managers
    /// </summary>
    /// <remarks>
    /// This resource manager exists to combine resources from multiple child resource managers. You add
    /// child resource managers and a prefix to the aggregate resource manager. When asked for a string,
    /// it expects the key to have the form prefix:key and looks the key up in the child resource manager
    /// added for that prefix.
    /// 
    /// E.G. If you add BaseResFileMgrA with prefix "AM" and BaseResFileMgrB with prefix "PM":
    /// 
    /// AM:Key1 -> Key1 looked up in base manager A
    /// PM:Key2 -> Key2 looked up in base manager B
    /// 
    /// Prefixes are case sensitive. If no child resource manager was added for a prefix, or the key does not
    /// consist of exactly one prefix and one key, the lookup fails.
    /// 
    /// Note that the resource prefix and the locale of a resource set are NOT the same.
    /// </remarks>
    public class PrefixedLocalisedResourceProvider : ILocalisedResourceProvider
    {
        private static readonly char[] PrefixSeparator = new char[] { ':' };

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly Dictionary<string, ILocalisedResourceProvider> resourceManagers = new Dictionary<string, ILocalisedResourceProvider>();

        /// <summary>
        /// Adds a new resource set to this provider, each set must be keyed in by their object prefix
        /// </summary>
        /// <remarks>
        /// All keys looked up in this set should begin with their respective <paramref name="prefix"/> followed by the ':' separator character
        /// </remarks>
        /// <param name="prefix">A unique identifier for this set of resources</param>
        /// <param name="provider">A <see cref="ILocalisedResourceProvider"/> for the set of resources this object prefix maps into</param>
        public void AddResourceSet(string prefix, ILocalisedResourceProvider provider)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                throw new ArgumentException("prefix");
            }

            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            // The dictionary compares ordinally, so "am" and "AM" are distinct prefixes.
            if (this.resourceManagers.ContainsKey(prefix))
            {
                Tracer.WriteError("Duplicate resource prefix '{0}'", prefix);
                throw new ArgumentException("prefix", string.Format(Resources.DuplicatePrefixFormat, prefix));
            }

            Tracer.WriteVerbose("Adding resource provider for prefix '{0}'", prefix);
            this.resourceManagers.Add(prefix, provider);
        }

        /// <summary>
        /// Load a specified object string resource as per the preferred culture, melding it with an object prefix.
        /// </summary>
        /// <param name="cultures">The ordered set of preferred cultures in which to get preferred output</param>
        /// <param name="prefixedKey">The object prefix and ID of the string to be looked up.</param>
        /// <param name="localisedString">The return string in the correct locale</param>
        /// <returns>true if the resource is found, false otherwise</returns>
        public bool TryGetString(IEnumerable<CultureInfo> cultures, string prefixedKey, out string localisedString)
        {
            localisedString = null;
            if (cultures == null)
            {
                throw new ArgumentNullException("cultures");
            }

            // An empty key returns false rather than throwing, unlike a null culture list.
            if (string.IsNullOrEmpty(prefixedKey))
            {
                return false;
            }

            string prefix;
            string key;
            if (!ParsePrefixedKey(prefixedKey, out prefix, out key))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager lookup failed for badly formed key '{0}'", prefixedKey);
                return false;
            }

            ILocalisedResourceProvider provider;
            if (!this.resourceManagers.TryGetValue(prefix, out provider))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager no entry found for prefix for key '{0}'", prefixedKey);
                return false;
            }

            // Only the part after the prefix is passed on, with the culture list unchanged.
            if (!provider.TryGetString(cultures, key, out localisedString))
            {
                Tracer.WriteInformation("ResXNamespacedResourceManager Could not find the value for key '{0}'", prefixedKey);
                return false;
            }

            Tracer.WriteVerbose("ResXNamespacedResourceManager found value '{0}' for key '{1}'", localisedString, prefixedKey);
            // A provider reporting success with a null value is still treated as a miss.
            return localisedString != null;
        }

        private static bool ParsePrefixedKey(string prefixedKey, out string prefix, out string key)
        {
            prefix = null;
            key = null;

            if (string.IsNullOrEmpty(prefixedKey))
            {
                return false;
            }

            // "AM:Key1" gives prefix AM and key Key1; "AM:a:b" splits into three and fails, and
            // ":x" or "AM:" fail on the empty part.
            var split = prefixedKey.Split(PrefixSeparator, System.StringSplitOptions.None);
            if (split.Length != 2 || string.IsNullOrEmpty(split[0]) || string.IsNullOrEmpty(split[1]))
            {
                return false;
            }

            prefix = split[0];
            key = split[1];
            return true;
        }
    }
}
