/*
 * Extends XmlDocument so that loading through an XmlTextReader that has line info records, for
 * each inserted node, the reader's line and position at that moment in a private dictionary that
 * GetNodeLocation reads. Recording happens only during that load. Nodes added later, and documents
 * loaded from other readers, have no entry and give null.
 */
using System.Collections.Generic;
using System.Xml;

namespace Obrotro.DeliveryServices.Xml.Modifier
{
    public class XmlDocumentWithLineInfo : XmlDocument
    {
        private readonly Dictionary<XmlNode, NodeLocation> nodeLines;

        public XmlDocumentWithLineInfo()
        {
            nodeLines = new Dictionary<XmlNode, NodeLocation>();
        }

        public override void Load(XmlReader xmlReader)
        {
            var xmlTextReader = xmlReader as XmlTextReader;

            if (xmlTextReader != null && xmlTextReader.HasLineInfo())
            {
                XmlNodeChangedEventHandler handler = (sender, evt) => nodeLines.Add(evt.Node, new NodeLocation(xmlTextReader.LineNumber, xmlTextReader.LinePosition));

                NodeInserted += handler;
                
                try
                {
                    base.Load(xmlTextReader);
                }
                finally
                {
                    // Detached in finally so that neither a failed load nor later edits to the
                    // document add entries.
                    NodeInserted -= handler;
                }
            }
            else
            {
                base.Load(xmlReader);
            }
        }

        public NodeLocation GetNodeLocation(XmlNode xmlNode)
        {
            NodeLocation nodeLocation;
            return nodeLines.TryGetValue(xmlNode, out nodeLocation) ? nodeLocation : null;
        }
    }
}
