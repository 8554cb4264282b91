using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices
{
    /// <summary>
    /// Reads the protocol choices settings from the .Net configuration.
    /// </summary>
    public class ProtocolChoicesSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/protocolChoices";

        private readonly string sectionPath;

        public ProtocolChoicesSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public ProtocolChoicesSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Returns null when the section is missing or of another type.
        /// </summary>
        public IProtocolChoicesSettings CreateProtocolChoicesSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as ProtocolChoicesSection;
            return section == null ? null : section.ProtocolChoicesSettings;
        }
    }
}
