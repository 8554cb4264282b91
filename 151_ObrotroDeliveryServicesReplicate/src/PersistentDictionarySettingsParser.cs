namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Represents an object responsible for converting the configuration into <see cref="PersistentDictionarySettings"/>
    /// </summary>
    public class PersistentDictionarySettingsParser
    {
        /// <summary>
        /// The configuration section path.
        /// </summary>
        private readonly string sectionPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentDictionarySettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The section path.</param>
        /// <exception cref="System.ArgumentNullException">sectionPath cannot be null or empty</exception>
        public PersistentDictionarySettingsParser(string sectionPath)
        {
            // An empty string is rejected too, and both cases throw ArgumentNullException.
            if (string.IsNullOrEmpty(sectionPath))
            {
                throw new ArgumentNullException("sectionPath");
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Creates the settings of a persistent dictionary from the configured section.
        /// </summary>
        /// <returns>An instance of <see cref="PersistentDictionarySettings"/>.</returns>
        /// <exception cref="ConfigurationErrorsException">Thrown if a configuration section by the provided name does not exist.</exception>
        public PersistentDictionarySettings CreateSettings()
        {
            var section = PersistentDictionaryConfigSection.GetSection(this.sectionPath);
            
            // GetSection returns null both when the section is absent and when it is registered as
            // another type, so both end here.
            if (section == null)
            {
                // Let the caller know configuration is missing
                throw new ConfigurationErrorsException();
            }

            // The section caches this object, so callers that get the same section instance share
            // one settings object. Its FlushInterval is always zero, because this section type has
            // no flush attribute.
            return section.PersistentDictionarySettings;
        }
    }
}
