using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    /// <summary>Class used to parse DirectoryClaimFactory client settings</summary>
    public class DirectoryClaimFactorySettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/directoryClaimFactory";

        private readonly string sectionPath;

        /// <summary>Initialise a new instance of the <see cref="DirectoryClaimFactorySettingsParser"/> class with a specific configuration path</summary>
        /// <param name="sectionPath">Path to the root of the settings in .net configuration</param>
        public DirectoryClaimFactorySettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default section path rather than failing.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        /// <summary>Initialise a new instance of the <see cref="DirectoryClaimFactorySettingsParser"/> class</summary>
        public DirectoryClaimFactorySettingsParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>Create an instance of <see cref="DirectoryClaimFactorySettings"/> using the configured values</summary>
        /// <returns>Instance of <see cref="DirectoryClaimFactorySettings"/> or null</returns>
        public DirectoryClaimFactorySettings CreateDirectoryClaimFactorySettings()
        {
            // Returns null both when the section is missing and when the section at this path is
            // of another type; callers must handle null.
            return ConfigurationUtil.GetSection(this.sectionPath) is Section section ? section.GetDirectoryClaimFactorySettings() : null;
        }
    }
}
