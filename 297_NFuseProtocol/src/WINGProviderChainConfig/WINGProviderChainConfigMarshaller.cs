/*
 * Supplies the XML marshaller for the provider chain configuration with its DTD file name, its
 * document name and the list of element tags it knows. The constructors pass any send version
 * major and minor through to XmlMarshall.
 */
using System;
using com.obrotro.xml.rt;
namespace WINGProviderChainConfig
{
    public sealed class WINGProviderChainConfigMarshaller : XmlMarshall
    {
        private static readonly String DTD = "WINGProviderChainConfig.dtd";
        private static readonly String DocumentName = "WINGProviderChainConfig";
        /// <summary>
        /// The seven tags match the class names of this namespace without their T prefix.
        /// </summary>
        private static readonly String[] XmlTag = new String[]{"ProviderChainGroup","GlobalTransformers","Aggregator","Parameter","Source","TransformerChain","Transformer"};

        public WINGProviderChainConfigMarshaller(int sendVersionMajor, int sendVersionMinor)
            : base(sendVersionMajor, sendVersionMinor)
        {
        }
        public WINGProviderChainConfigMarshaller()
            : base()
        {
        }

        public override String getDTDName() { return DTD; }
        public override String getDocumentName() { return DocumentName; }
        public override String[] getXmlTags() { return XmlTag; }
    }
}
