using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// One resource as a bag of named values. Which values exist and how each is written to XML is
    /// decided by the element handlers registered with ResourcesSerialization, so other assemblies
    /// can add their own elements (see BaseResourceDtoExtensions for the typed accessors).
    /// </summary>
    [XmlRoot(ElementName = "resource", Namespace = ResourcesDto.ResourcesNamespace)]
    public class ResourceDto : IXmlSerializable
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        /// <summary>
        /// A value never set reads as null.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                properties.TryGetValue(propertyName, out value);
                return value;
            }
            set
            {
                properties[propertyName] = value;
            }
        }

        public IEnumerable<string> Keys
        {
            get { return properties.Keys; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the resource element the reader stands on; child elements without a registered
        /// handler are skipped.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmptyElement)
            {
                return;
            }

            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                var info = ResourcesSerialization.GetElementHandler(reader.NamespaceURI, reader.LocalName);
                if (info != null)
                {
                    properties[info.PropertyName] = info.ValueHandler.ReadFromXml(reader, ResourcesSerialization.Namespaces);
                }
                else
                {
                    System.Diagnostics.Trace.TraceInformation("Skipping unrecognised element: '{0}' in namespace: '{1}'",
                        reader.LocalName, reader.NamespaceURI);
                    reader.Skip();
                }
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            ResourcesDto.WriteNamespaces(writer);
            WriteXmlWithoutNamespaces(writer);
        }

        /// <summary>
        /// Writes every value that has a registered handler, in registration order; null values
        /// are left out.
        /// </summary>
        internal void WriteXmlWithoutNamespaces(XmlWriter writer)
        {
            var written = new HashSet<string>();
            foreach (var info in ResourcesSerialization.GetElementHandlers())
            {
                object value;
                if (written.Add(info.PropertyName) && properties.TryGetValue(info.PropertyName, out value) && value != null)
                {
                    info.ValueHandler.WriteToXml(writer, value, ResourcesSerialization.Namespaces);
                }
            }
        }

        public override string ToString()
        {
            return "Resource: " + string.Join(", ", properties.Where(p => p.Value != null).Select(p => p.Key + "=" + p.Value).ToArray());
        }
    }
}
