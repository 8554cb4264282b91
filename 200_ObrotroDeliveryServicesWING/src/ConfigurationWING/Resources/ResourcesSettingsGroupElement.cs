using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING.Resources
{
    /// <summary>
    /// A resources settings group: WING settings plus the provider chains that build the engine.
    /// </summary>
    public class ResourcesSettingsGroupElement : SettingsGroupElement
    {
        private const string ProviderChainsPropertyName = "providerChains";

        [ConfigurationProperty(ProviderChainsPropertyName, IsRequired = true)]
        public ProviderChainsElement ProviderChains
        {
            get { return (ProviderChainsElement)this[ProviderChainsPropertyName]; }
        }
    }
}
