using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Helper class to simplify the parsing of XML into an object.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class XmlParser<T>
    {
        /// <summary>
        /// Cached once for each type T and shared across calls.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));
        /// <summary>
        /// Whitespace, comments and processing instructions are skipped, so formatting and
        /// annotations in the input do not affect deserialization.
        /// </summary>
        private static readonly XmlReaderSettings settings =
            new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true
            };

        /// <summary>
        /// Parses the specified XML string and returns the object.
        /// </summary>
        /// <param name="xml">The XML to parse.</param>
        /// <returns></returns>
        public static T Parse(string xml)
        {
            // A null xml string throws ArgumentNullException from StringReader.
            using (var reader = new StringReader(xml))
            {
                using (var xmlReader = XmlReader.Create(reader, settings))
                {
                    return Parse(xmlReader);
                }
            }
        }

        /// <summary>
        /// Parses the specified XML stream and returns the object.
        /// </summary>
        /// <param name="xmlStream">The XML stream.</param>
        /// <returns></returns>
        public static T Parse(Stream xmlStream)
        {
            // Disposing the reader does not close the caller's stream, because XmlReader.Create
            // leaves CloseInput false.
            using (var xmlReader = XmlReader.Create(xmlStream, settings))
            {
                return Parse(xmlReader);
            }
        }

        /// <summary>
        /// Parses the XML from the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        public static T Parse(XmlReader reader)
        {
            // Malformed or mismatched XML throws InvalidOperationException, with the XmlException
            // as its inner exception.
            return (T)serializer.Deserialize(reader);
        }
    }
}
