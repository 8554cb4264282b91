/*
 * Writes and reads a list of ImageDataDto as a wrapper element holding one item element per image,
 * with a cache of pre-rendered item XML. When Namespace is the writer's default namespace, each
 * item is written as a raw string fragment stored per size and depth key; otherwise the serializer
 * runs for every item. Reading deserializes each child through the same serializer into a new
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public class ImageDtoValueHandler : IXmlValueHandler
    {
        private readonly XmlSerializer serializer;
        
        public string ElementName
        {
            get;
            private set;
        }

        public string Namespace
        {
            get;
            private set;
        }

        public string ItemElementName
        {
            get;
            private set;
        }

        public ImageDtoValueHandler(string nameSpace, string elementName, string itemElementName)
        {
            Namespace = nameSpace;
            ElementName = elementName;
            ItemElementName = itemElementName;

            var xmlRootAttribute = new XmlRootAttribute(ItemElementName);
            serializer = new XmlSerializer(typeof(ImageDataDto), null, new Type[0], xmlRootAttribute, Namespace);
        }

        /// <summary>
        /// No declaration, indentation or newlines, so a cached fragment can be placed inline with
        /// WriteRaw.
        /// </summary>
        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings {Indent = false, NewLineChars = (string.Empty), CloseOutput = false, OmitXmlDeclaration = true};

        private string CreateValue(ImageDataDto dto)
        {
            using (var output = new StringWriter())
            using (var xmlTextWriter = XmlWriter.Create(output,XmlWriterSettings))
            {
                serializer.Serialize(xmlTextWriter, dto);
                // XmlSerializer adds a default xmlns for Namespace plus xsi and xsd declarations;
                // removing them lets the fragment inherit the enclosing element's default
                // namespace.
                string gatheredString =
                    output.ToString().Replace("xmlns=\"" + Namespace + "\"", "").Replace(
                        "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ", "").Replace(
                        "xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" ", "");
                return gatheredString;
            }
        }

        /// <summary>
        /// Held per instance and keyed by size and depth, so entries always match this handler's
        /// Namespace and ItemElementName.
        /// </summary>
        private readonly SetOnceCache<int, string> cache = new SetOnceCache<int, string>();

        public void WriteToXml(XmlWriter writer, object value, XmlSerializerNamespaces namespaces)
        {
            var imageList = value as List<ImageDataDto>;
            // A null or empty list, or a value that is not a List<ImageDataDto>, writes no wrapper
            // at all.
            if (null == imageList || 0 == imageList.Count)
            {
                return;
            }
            writer.WriteStartElement(ElementName, Namespace);
            foreach (ImageDataDto dto in imageList)
            {
                // An empty prefix means Namespace is the default namespace in scope, which the
                // stripped fragment relies on; any other prefix, or null when none is bound, takes
                // the full serializer path.
                if (writer.LookupPrefix(Namespace) == "")
                {
                    // For example depth 32 and size 48 give 32*512+48 = 16432.
                    int squashedDimensions = dto.Depth*512 + dto.Size; //Could easily be squashed into 32 bits key.
                    ImageDataDto creatorDto = dto;
                    string xmlString = cache.GetOrCreate(squashedDimensions, (_key) => CreateValue(creatorDto));

                    // WriteRaw copies the text as it is, without the writer checking or escaping
                    // it.
                    writer.WriteRaw(xmlString);
                }
                else
                {
                    serializer.Serialize(writer, dto, namespaces);
                }
            }
            writer.WriteEndElement();
        }

        public object ReadFromXml(XmlReader reader, XmlSerializerNamespaces namespaces)
        {
            bool isEmptyElement = reader.IsEmptyElement;
            var retval = new List<ImageDataDto>();
            // The empty flag is taken before this call moves past the start tag; each child
            // element is then deserialized by the item serializer until the wrapper's end tag.
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    retval.Add((ImageDataDto) serializer.Deserialize(reader));
                }
                reader.ReadEndElement();
            }
            return retval;
        }
    }
}
