using System.Configuration;
using System.ComponentModel;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
    /// <summary>
    /// Parses the ExplicitConfigurationSection to translate it into the internal settings.
    /// </summary>
    [Localizable(false)]
    public class ExplicitSettingsParser
    {
        private readonly string sectionPath;

        [Localizable(false)]
        private static readonly string DefaultSectionPath = "obrotro.deliveryservices/explicitBL";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitSettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The section path.</param>
        public ExplicitSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default path, so new
            // ExplicitSettingsParser(null) reads the same section as the parameterless
            // constructor.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitSettingsParser"/> class.
        /// </summary>
        public ExplicitSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Creates the internal settings.
        /// </summary>
        /// <returns></returns>
        public ExplicitSettings CreateExplicitSettings()
        {
            // The domain checks and the enum conversions run when the settings are first read, so
            // configuration errors surface from this call rather than from the constructor.
            var explicitSectionHandler = GetConfigurationSection(sectionPath);

            return explicitSectionHandler.ExplicitSettings;
        }

        /// <summary>
        /// Gets the configuration section.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns></returns>
        private static ExplicitSectionHandler GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            var sectionHandler = section as ExplicitSectionHandler;
            // A missing section and a section of some other type both end up here. Both give the
            // same error, which names the path.
            if (sectionHandler == null)
            {
                throw new ConfigurationErrorsException(
                    string.Format(Resources.InvalidExplicitSection, sectionName));
            }
            return sectionHandler;
        }
    }
}
