using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Web.Configuration;
using Obrotro.DeliveryServices.Configuration.Properties;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Helper functions for dealing with Configuration sections and elements in our configuration files.
    /// </summary>
    public static class ConfigurationUtil
    {
        /// <summary>
        /// Prefix that sends a lookup to the application configuration instead of the site
        /// configuration, compared case insensitively.
        /// </summary>
        const string LocationApplication = @"app";
        static readonly char[] LocationSeparator = new[] { ':' };

        /// <summary>
        /// The override starts unset, so lookups go to the real configuration files until one is
        /// assigned.
        /// </summary>
        static ConfigurationUtil()
        {
            OverrideConfiguration = null;
        }

        /// <summary>
        /// If set, this configuration will be used instead of the requested one.  This is used to provide
        /// an in-memory configuration based on contents defined by XML in MSBuild projects.
        /// Paths and sections are still searched using site or exe locations, but the sections are defined
        /// in memory.
        /// </summary>
        public static System.Configuration.Configuration OverrideConfiguration
        {
            get; set;
        }

        /// <summary>
        /// Reads a ConfigurationSection group under a specific path. The path has the following format
        /// [app:]path
        /// where
        /// [app:] is optional. Denotes that the path is in your app's configuration, otherwise it is in the current site config
        /// path is the path to your configuration group e.g. MyApp.  The separator is '/' NOT '\'
        /// </summary>
        /// <param name="path">The string representation of the path</param>
        /// <returns>ConfigurationSection</returns>
        public static ConfigurationSection GetSection(String path)
        {
            // A null or empty path gives null rather than an exception.
            ConfigurationSection result = null;
            if (!String.IsNullOrEmpty(path))
            {
                // Default to getting the site configuration here
                var isSiteConfig = true;
                String sectionElementPath;
                // Only a path with exactly one colon is read as prefix and path; with two or more
                // colons the whole text is used as the section path, for example "app:a:b" stays
                // unchanged.
                var parts = path.Split(LocationSeparator);
                if (parts.Length == 2)
                {
                    // Need to find dll config
                    isSiteConfig = (String.Compare(parts[0], LocationApplication, true) != 0);
                    sectionElementPath = parts[1];
                }
                else
                {
                    // No dll or site
                    sectionElementPath = parts[0];
                }

                // When an override is set it serves every lookup, whatever the prefix, and the
                // prefix is simply ignored.
                if (OverrideConfiguration != null)
                    result = OverrideConfiguration.GetSection(sectionElementPath);
                else
                    result = ((isSiteConfig ? WebConfigurationManager.GetSection(sectionElementPath) : ConfigurationManager.GetSection(sectionElementPath))) as
                         ConfigurationSection;
            }
            return result;
        }

        /// <summary>
        /// Returns a 'property' from a ConfigurationElement. For example, if an element has a PropertyInformation member that
        /// is a dictionary type, sometimes we need to pull out that dictionary in order to make our contributor services configuration help
        /// work right.
        /// </summary>
        /// <typeparam name="T">The type of property</typeparam>
        /// <param name="element">The configuration element</param>
        /// <param name="elementName">The name of the property in the element.</param>
        /// <returns>The property of type T. Returns default(T) if the element is null, or the element does not contain a matching property.</returns>
        public static T GetElement<T>(ConfigurationElement element, String elementName) where T : class
        {
            // Logs -1 and "?" for a null element so the trace call never dereferences it.
            Trace.TraceInformation("Finding name:{0} in element at line {1} in {2}", elementName, element != null ? element.ElementInformation.LineNumber : -1, element != null ? element.ElementInformation.Source : "?");
            if (element != null)
            {
                foreach (PropertyInformation pi in element.ElementInformation.Properties)
                {
                    // See if the names match.  Note that we're only allowing case-sensitive comparisons.
                    Trace.TraceInformation("Matching prop with name:{0} against {1} : matches? {2}", pi.Name, elementName, pi.Name.Equals(elementName));
                    // The name must match exactly, case included.
                    if (pi.Name.Equals(elementName, StringComparison.Ordinal))
                    {
                        Trace.TraceInformation("Matching prop with name:{0} against {1} : matches, returns {2}", pi.Name, elementName, pi.Value as T);
                        // A match whose value is not a T returns null, the same as no match at
                        // all.
                        return pi.Value as T;
                    }
                }
            }
            Trace.TraceInformation("No matching prop found against {0}", elementName);
            return null;

        }

        /// <summary>
        /// Looks up an element by key through the collection's own indexer whose parameter type
        /// matches the key property; returns null when the collection is null, has no
        /// ConfigurationCollectionAttribute, or lacks such an indexer.
        /// </summary>
        public static ConfigurationElement GetElementFromCollection(ConfigurationElementCollection collection, String index)
        {
            ConfigurationElement result = null;
            if (collection != null)
            {
                var attribute = Attribute.GetCustomAttribute(collection.GetType(), typeof (ConfigurationCollectionAttribute)) as
                                ConfigurationCollectionAttribute;

                if (attribute != null)
                {
                    Type itemType = attribute.ItemType;
                    PropertyInfo keyProperty = FindKeyProperty(itemType);
                    // A collection whose item type has no IsKey property is a configuration error,
                    // not a null result.
                    if (null == keyProperty)
                    {
                        Trace.TraceError("Could not find the key for item type: {0}", itemType.FullName);
                        throw new ConfigurationErrorsException(String.Format(Resources.NoKeyForItemFormat, itemType.FullName));
                    }

                    PropertyInfo indexerProperty = FindIndexerProperty(collection.GetType(), keyProperty);
                    if (null != indexerProperty)
                        result = indexerProperty.GetValue(collection, new Object[] { index }) as ConfigurationElement;

                }
            }
            return result;
        }

        /// <summary>
        /// Finds the one-argument "Item" indexer whose parameter type equals the key property's
        /// type.
        /// </summary>
        public static PropertyInfo FindIndexerProperty(Type elementType, PropertyInfo keyProperty)
        {
            foreach (var pi in elementType.GetProperties())
            {
                if (pi.Name == "Item")
                {
                    var terms = pi.GetIndexParameters();
                    if ((terms.Length == 1) && (terms[0].ParameterType.Equals(keyProperty.PropertyType)))
                        return pi;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first public property carrying a ConfigurationPropertyAttribute with IsKey
        /// set, or null.
        /// </summary>
        public static PropertyInfo FindKeyProperty(Type elementType)
        {
            foreach (var pi in elementType.GetProperties())
            {
                foreach (ConfigurationPropertyAttribute cpa in pi.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), false))
                {
                    if (cpa.IsKey)
                        return pi;
                }
            }
            return null;
        }

        /// <summary>
        /// reads a config file as a general Configuration member
        /// </summary>
        /// <param name="configFilePath"></param>
        /// <returns></returns>
        public static System.Configuration.Configuration ReadConfigurationFromFile(String configFilePath)
        {
            // Opening the file also makes it the global override, so every later GetSection reads
            // from it.
            var config = new ExeConfigurationFileMap { ExeConfigFilename = configFilePath };
            System.Configuration.Configuration result = ConfigurationManager.OpenMappedExeConfiguration(config, ConfigurationUserLevel.None);
            OverrideConfiguration = result;
            return result;
        }
    }
}
