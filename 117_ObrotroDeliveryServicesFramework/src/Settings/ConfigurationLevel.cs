// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Provides a way to determine the configuration level.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Settings
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Provides a way to detect whether the framework configuration has changed 
    /// since the last time it was examined.
    /// </summary>
    public static class ConfigurationLevel
    {
        #region Registry names
        /// <summary>
        /// The name of the value in the platform registry key that we keep the configuration level in.
        /// Read or write this value only through this class.
        /// </summary>
        [Localizable(false)]
        public static readonly string ConfigurationLevelValueName = "ConfigurationLevel";

        /// <summary>
        /// The core of the registry path of the platform registry key.
        /// </summary>
        [Localizable(false)]
        public static readonly string RegistryKeyPath = @"Software\Obrotro\DeliveryServices";
        #endregion

        /// <summary>
        /// Gets or sets the configuration level as a Guid, or Guid.Empty if none is stored.
        /// </summary>
        public static Guid Level
        {
            // Reads go to the registry on every access and are never cached, so two reads can
            // differ if another process stamps a new level in between.
            get
            {
                return GetConfigurationLevel();
            }

            // Guid.Empty is rejected by the setter, because the getter uses it to mean "nothing
            // stored or unreadable".
            set
            {
                SetConfigurationLevel(value);
            }
        }

        /// <summary>
        /// Sets a new ConfigurationLevel value, which indicates that some part of the
        /// framework has changed since the last time it was stamped.
        /// </summary>
        public static void SetModified()
        {
            // Any fresh Guid differs from the last stamp, so a reader only needs to compare it
            // with the value it saw before. The order of the values means nothing.
            SetConfigurationLevel(Guid.NewGuid());
        }

        /// <summary>
        /// Gets the value of the ConfigurationLevelValueName property and tries to return it to the caller as a Guid.
        /// If no value is stored or it is not a valid Guid, returns Guid.Empty.
        /// </summary>
        /// <returns>The Guid value of the ConfigurationLevelValueName property</returns>
        private static Guid GetConfigurationLevel()
        {
            Guid result = Guid.Empty;
            // The "as string" cast turns a missing value or a value that is not a string into
            // null, and null goes down the same Guid.Empty path as an empty string.
            string strLevelValue = StoreFrontRegistry.GetPlatformProperty(ConfigurationLevelValueName) as string;
            if (!string.IsNullOrEmpty(strLevelValue))
            {
                try
                {
                    // The Guid string constructor throws a FormatException on malformed text. It
                    // is caught below so that a corrupt value reads as Guid.Empty and does not
                    // stop the caller.
                    result = new Guid(strLevelValue);
                }
                catch (Exception)
                {
                    // if we found some improper (not GUID) data in the registry, we should continue without blowing up
                    // also, if the execution gets to here, then the value was not empty, but the format could not be acted upon
                    Trace.WriteLine(string.Format("ConfigurationLevel: Get failed '{0}', using default", strLevelValue));
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the value of the ConfigurationLevelValueName property. If the value is an empty
        /// Guid, throws an error. Otherwise, writes it to the registry.
        /// </summary>
        /// <param name="value">The new configuration level.</param>
        private static void SetConfigurationLevel(Guid value)
        {
            Guid result = Guid.Empty;
            // Guid.Empty is refused because GetConfigurationLevel returns it for "no level".
            // Storing it would make a stamped level look like an unstamped one.
            if (result.Equals(value))
            {
                throw new ArgumentOutOfRangeException("value");
            }

            // write the new value to the registry to override whatever was there before
            StoreFrontRegistry.SetPlatformProperty(ConfigurationLevelValueName, value.ToString());
        }
    }
}
