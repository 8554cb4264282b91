namespace Obrotro.DeliveryServices.ResourcesHelpers
{
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    ///     Provides methods for reading objects from XML.
    /// </summary>
    /// <typeparam name="T">The type of the instance to deserialize.</typeparam>
    public class XmlParser<T>
    {
        /// <summary>
        ///     The serializer.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        /// <summary>
        ///     Settings for working with XML.
        /// </summary>
        private static readonly XmlReaderSettings settings = new XmlReaderSettings
                                                                 {
                                                                     IgnoreWhitespace = true,
                                                                     IgnoreComments = true,
                                                                     IgnoreProcessingInstructions = true
                                                                 };

        /// <summary>
        ///     Deserializes the xml to an instance.
        /// </summary>
        /// <param name="xml">XML containing the serialized object.</param>
        /// <returns>An instance of the deserialized object.</returns>
        public static T Parse(string xml)
        {
            // A null string makes the StringReader constructor throw ArgumentNullException before
            // any parsing starts.
            T result;
            using (var textReader = new StringReader(xml))
            {
                // Using the shared settings means whitespace, comments and processing instructions
                // are dropped before the serializer sees the input.
                using (var reader = XmlReader.Create(textReader, settings))
                {
                    result = Parse(reader);
                }
            }

            // The result is kept in a local so both readers are disposed before it is returned.
            return result;
        }

        /// <summary>
        ///     Deserializes the xml to an instance.
        /// </summary>
        /// <param name="xmlStream">XML containing the serialized object.</param>
        /// <returns>An instance of the deserialized object.</returns>
        public static T Parse(Stream xmlStream)
        {
            T result;
            // The reader does not close the caller's stream when it is disposed, so the caller
            // still owns the stream and must dispose it.
            using (var reader = XmlReader.Create(xmlStream, settings))
            {
                result = Parse(reader);
            }

            return result;
        }

        /// <summary>
        ///     Deserializes the xml to an instance.
        /// </summary>
        /// <param name="reader">An <see cref="XmlReader" /> containing the xml of the serialized object.</param>
        /// <returns>An instance of the deserialized object.</returns>
        public static T Parse(XmlReader reader)
        {
            // Throws InvalidOperationException when the XML does not match T, with the underlying
            // XmlException as its inner exception.
            return (T)serializer.Deserialize(reader);
        }
    }
}
