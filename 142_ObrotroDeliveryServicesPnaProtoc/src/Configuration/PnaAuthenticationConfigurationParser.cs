using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration
{
    /// <summary>
    /// Configuration parser of Pna Authentication
    /// </summary>
    public class PnaAuthenticationConfigurationParser
    {
        /// <summary>
        /// Default configuration section name
        /// </summary>
        private const string DefaultSectionName = "obrotro.deliveryservices/pnaProtocolAuthentication";

        /// <summary>
        /// Pna Authentication configuration
        /// </summary>
        private PnaAuthenticationSection pnaConfiguration;

        /// <summary>
        /// xml section name
        /// </summary>
        private string sectionName;

        /// <summary>
        /// Initializes a new instance of the PnaAuthenticationConfigurationParser class.
        /// Default configuration section is used.
        /// </summary>
        public PnaAuthenticationConfigurationParser()
        {
            // The default path is used until SectionName is set to something else.
            this.sectionName = DefaultSectionName;
        }

        /// <summary>
        /// Gets or sets section name to parse—by default will return obrotro.deliveryservices/pnaProtocolAuthentication
        /// </summary>
        public string SectionName
        {
            get
            {
                return this.sectionName;
            }

            set
            {
                // Null and empty names are rejected, so CreateConfiguration always has a path to
                // look up.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.sectionName = value;
            }
        }

        /// <summary>
        /// Creates strongly typed section based on section name defined in this parser object.
        /// </summary>
        /// <returns>An instance of the <see cref="PnaAuthenticationSection"/>
        /// </returns>
        public PnaAuthenticationSection CreateConfiguration()
        {
            return this.CreateConfigurationFromSection(this.SectionName);
        }

        /// <summary>
        /// Creates strongly typed section based on section path parameter passed.
        /// </summary>
        /// <param name="sectionPath">Path to section xml file to be parsed.</param>
        /// <returns>An instance of the <see cref="PnaAuthenticationSection"/>
        /// </returns>
        public PnaAuthenticationSection CreateConfigurationFromSection(string sectionPath)
        {
            // The first section read is cached for the life of this parser. Later calls return it
            // even if a different sectionPath is passed, and changing SectionName after the first
            // call has no effect.
            return this.pnaConfiguration ?? (this.pnaConfiguration = GetConfigurationSection(sectionPath));
        }

        /// <summary>
        /// Gets section from config file by name
        /// </summary>
        /// <param name="sectionPath">Path to config section
        /// as in "obrotro.deliveryservices/pnaProtocolAuthentication"</param>
        /// <returns>Strongly typed config section for Pna authentication</returns>
        private static PnaAuthenticationSection GetConfigurationSection(string sectionPath)
        {
            // The as-cast below makes a missing section and a section of another type fail the
            // same way.
            var section = ConfigurationUtil.GetSection(sectionPath);
            var pnaSection = section as PnaAuthenticationSection;
            if (pnaSection == null)
            {
                // Misconfiguration surfaces here as a ConfigurationErrorsException naming the
                // path, instead of as a null reference later.
                throw new ConfigurationErrorsException(
                    string.Format(Resources.InvalidSection, sectionPath));
            }

            return pnaSection;
        }
    }
}
