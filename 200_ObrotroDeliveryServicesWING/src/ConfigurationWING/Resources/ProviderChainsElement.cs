using System.Configuration;
using System.Text;
using System.Xml;

namespace Obrotro.DeliveryServices.Configuration.WING.Resources
{
    /// <summary>
    /// The provider chains of a resources settings group: a WINGProviderChainConfig document
    /// (ProviderChainGroup: TransformerChain, Source, Aggregator, GlobalTransformers) written
    /// inside the element, kept as it stands.
    /// </summary>
    public class ProviderChainsElement : ConfigurationElement
    {
        private string wingXml = string.Empty;

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            wingXml = reader.ReadInnerXml().Trim();
        }

        /// <summary>
        /// Appends the provider chains, as WING provider chain XML, to the builder.
        /// </summary>
        public void ToWingXML(StringBuilder builder)
        {
            builder.Append(wingXml);
        }
    }
}
