/*
 * Maps the protocolChoices section: a required issuing token service id and the collection of
 * protocol entries. ProtocolChoicesSettings combines them into the settings object that
 * ProtocolChoicesSettingsParser returns, storing each protocol's settings under its name.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices.Settings;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices
{
    /// <summary>
    /// &lt;protocolChoices issuingTokenServiceId="..."&gt;&lt;protocols&gt;&lt;add name="..." enabled="..." relativeUrl="..."&gt;
    /// with optional &lt;properties&gt;&lt;add name="requestFilter" value="..."/&gt;&lt;/properties&gt;.
    /// </summary>
    public class ProtocolChoicesSection : ConfigurationSection
    {
        private const string IssuingTokenServiceIdPropertyName = "issuingTokenServiceId";

        private const string ProtocolsPropertyName = "protocols";

        [ConfigurationProperty(IssuingTokenServiceIdPropertyName, IsRequired = true)]
        public string IssuingTokenServiceId
        {
            get { return this[IssuingTokenServiceIdPropertyName] as string; }
            set { this[IssuingTokenServiceIdPropertyName] = value; }
        }

        [ConfigurationProperty(ProtocolsPropertyName, IsRequired = false)]
        public ProtocolChoicesCollection Protocols
        {
            get { return this[ProtocolsPropertyName] as ProtocolChoicesCollection; }
        }

        /// <summary>
        /// Rebuilt on every read, unlike the cached gateway settings, so each call converts all
        /// protocol entries again.
        /// </summary>
        public IProtocolChoicesSettings ProtocolChoicesSettings
        {
            get
            {
                // Keys come from ProtocolChoiceElement.Name, so a repeated name would make
                // ToDictionary throw.
                return new ProtocolChoicesSettings
                {
                    IssuingTokenServiceId = IssuingTokenServiceId,
                    ProtocolChoices = Protocols.Entries().ToDictionary(protocol => protocol.Name, protocol => protocol.ProtocolChoiceSettings)
                };
            }
        }
    }
}
