/*
 * Serializes any object to XML, either into a text writer, into a stream, or into a returned
 * string. Every call builds a new XmlSerializer for the object's runtime type. The string overload
 * writes into a memory stream and then decodes the bytes with the same encoding, which defaults to
 * UTF-8 without a byte-order mark. Namespaces bind only the empty prefix, to the type's XmlRoot
 * namespace.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class XmlFormatterUtilities
    {
        private static readonly Encoding defaultEncoding = new UTF8Encoding(false);

        public static string Format(object data, Encoding encoding = null)
        {
            var enc = encoding ?? defaultEncoding;
            using (var stream = new MemoryStream())
            {
                Format(data, stream, enc);
                return enc.GetString(stream.ToArray());
            }
        }

        public static void Format(object data, TextWriter writer)
        {
            // The runtime type is used, so derived objects serialize with all their own members. A
            // null data throws here before anything is written.
            var type = data.GetType();
            var serializer = new XmlSerializer(type);
            using (var tw = new XmlTextWriter(writer))
            {
                serializer.Serialize(tw, data, GetNamespaces(type));
            }
        }

        public static void Format(object data, Stream stream, Encoding encoding = null)
        {
            var type = data.GetType();
            var serializer = new XmlSerializer(type);
            using (var tw = new XmlTextWriter(stream, encoding ?? defaultEncoding))
            {
                serializer.Serialize(tw, data, GetNamespaces(type));
                tw.Flush();
            }
        }
        
        internal static XmlSerializerNamespaces GetNamespaces(Type type)
        {
            var namespaces = new XmlSerializerNamespaces();
            var defaultNs = GetDefaultNamespace(type);
            // Supplying this one mapping replaces the serializer's default xsi and xsd
            // declarations.
            namespaces.Add(string.Empty, defaultNs);
            return namespaces;
        }

        internal static string GetDefaultNamespace(Type type)
        {
            // A missing XmlRoot and an XmlRoot with no Namespace both give the empty string.
            var xmlRoot = type.GetCustomAttributes(true).OfType<XmlRootAttribute>().FirstOrDefault();
            string defaultNs = xmlRoot != null ? xmlRoot.Namespace : null;
            return defaultNs ?? string.Empty;
        }
    }
}
