using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    /// <summary>
    /// Hand-written serialization, so that attributes registered through ResourcesSerialization can
    /// show up on the root element under their own namespaces.
    /// </summary>
    [XmlRoot(ElementName = "resources", Namespace = ResourcesNamespace)]
    public class ResourcesDto : IXmlSerializable
    {
        internal const string ResourcesNamespace = "http://obrotro.com/delivery-services/2-0/resources";

        public Dictionary<string, object> Attributes { get; private set; }

        public List<ResourceDto> Resources { get; set; }

        public ResourcesDto()
        {
            Attributes = new Dictionary<string, object>();
            Resources = new List<ResourceDto>();
        }

        /// <summary>
        /// Takes the items of the sequence into a new list; the caller's collection is not kept. A
        /// null sequence throws.
        /// </summary>
        public ResourcesDto(IEnumerable<ResourceDto> originalResources) : this()
        {
            Resources.AddRange(originalResources);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader on the resources start element. Any other node is logged and reading
        /// stops with Resources and Attributes unchanged.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // minimal initial node requirements
            if (!(reader.NodeType == XmlNodeType.Element && reader.NamespaceURI == ResourcesNamespace && reader.LocalName == "resources"))
            {
                System.Diagnostics.Trace.TraceError("Unexpected initial node type:{0}, name:'{1}' ns:'{2}'", 
                    reader.NodeType, reader.LocalName, reader.NamespaceURI);
                return;
            }

            // handle any root attributes
            while (reader.MoveToNextAttribute())
            {
                // prefixes don't survive the round-trip to strings, so use an appropriate default 
                string ns = reader.NamespaceURI.Length > 0 ? reader.NamespaceURI : reader.LookupNamespace("");
                // Only attributes that a registered handler claims are stored, keyed by that
                // handler's property name. Later duplicates overwrite earlier ones.
                var info = ResourcesSerialization.GetAttributeHandler(ns, reader.LocalName);
                if (info != null)
                {
                    Attributes[info.PropertyName] = info.ValueHandler.FromString(reader.Value);
                }
                else
                {
                    System.Diagnostics.Trace.TraceInformation("Skipping unrecognised attribute: '{0}' in namespace: '{1}'",
                        reader.LocalName, reader.NamespaceURI);
                }
                reader.ReadAttributeValue();
            }

            // move back to the element on to which the attributes are attached
            reader.MoveToElement();
            bool isEmptyElement = reader.IsEmptyElement;

            // Read the container element
            reader.ReadStartElement("resources", ResourcesNamespace);

            // read the resources
            Resources = new List<ResourceDto>();
            if (isEmptyElement)
            {
                return;
            }
            // Reads consecutive resource elements in the resources namespace, skipping whitespace,
            // and stops at the first other content node, so unknown siblings end the list.
            while (reader.MoveToContent() == XmlNodeType.Element && reader.NamespaceURI == ResourcesNamespace && reader.LocalName == "resource")
            {
                var resource = new ResourceDto();
                Resources.Add(resource);
                resource.ReadXml(reader);
            }

            // read the end of the container element if not self-closing
            if (reader.NodeType != XmlNodeType.None)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Namespace declarations must be written before any attribute that uses their prefixes,
        /// which is why WriteNamespaces runs first.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // note that attributes have to be written at the container level,
            // so we can't support the passthrough extension points we have for resource-level serialization
            // (we need xml namespaces globally for writing)
            WriteNamespaces(writer);
            foreach (var info in ResourcesSerialization.GetAttributeHandlers())
            {
                object value;
                if (Attributes.TryGetValue(info.PropertyName, out value))
                {
                    // Only attributes with a registered handler are written. Stored values with no
                    // handler are silently dropped.
                    string stringValue = info.ValueHandler.ToString(value);
                    // note that we need to ensure that we reflect the required namespace domain
                    string prefix = writer.LookupPrefix(info.NameSpace);
                    writer.WriteAttributeString(prefix, info.AttributeName, null, stringValue);
                }
            }

            foreach (ResourceDto resource in Resources)
            {
                writer.WriteStartElement("resource", ResourcesNamespace);
                resource.WriteXmlWithoutNamespaces(writer);
                writer.WriteEndElement();   
            }

            // don't write an enclosing element; it will end up being written by the overall Collection wrapper serializer
        }

        /// <summary>
        /// Writes an xmlns declaration for every registered namespace, including the default one
        /// under an empty prefix.
        /// </summary>
        internal static void WriteNamespaces(XmlWriter writer)
        {
            foreach (XmlQualifiedName namespaceEntry in ResourcesSerialization.Namespaces.ToArray())
            {
                writer.WriteAttributeString("xmlns", namespaceEntry.Name, null, namespaceEntry.Namespace);
            }
        }

        public override string ToString()
        {
            return "Resources:\r\n" + string.Join("\r\n", Resources.Select(o => o.ToString()).ToArray());
        }
    }
}
