using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Simplifies the process of formatting objects into XML.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static class XmlFormatter<T>
    {
        /// <summary>
        /// Built once per closed type T and reused. Constructing an XmlSerializer is costly, and a
        /// shared instance can serialize from several threads.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));
        private static readonly XmlSerializerNamespaces namespaces = 
            XmlFormatterUtilities.GetNamespaces(typeof(T));
        private static readonly Encoding defaultEncoding = 
            new UTF8Encoding(false);

        /// <summary>
        /// Serializes an object to XML and returns the string.
        /// </summary>
        /// <param name="data">The data that should be serialized.</param>
        /// <param name="encoding">The text encoding to use in the resulting string.</param>
        /// <returns>data serialized as a string</returns>
        public static string Format(T data, Encoding encoding = null)
        {
            var enc = encoding ?? defaultEncoding;
            using (var stream = new MemoryStream())
            {
                Format(data, stream, enc);
                // The bytes are decoded with the same encoding that was declared in the output.
                return enc.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Serializes an object to XML.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="writer">The writer.</param>
        public static void Format(T data, TextWriter writer)
        {
            using (var tw = new XmlTextWriter(writer))
            {
                serializer.Serialize(tw, data, namespaces);
            }
        }

        /// <summary>
        /// Serializes an object to XML on an output stream.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="encoding">Text encoding to use in the stream.</param>
        public static void Format(T data, Stream stream, Encoding encoding = null)
        {
            using (var tw = new XmlTextWriter(stream, encoding ?? defaultEncoding))
            {
                serializer.Serialize(tw, data, namespaces);
                // The writer is flushed before disposal. Disposing the XmlTextWriter also closes
                // the caller's stream.
                tw.Flush();
            }
        }
    }
}
