using System;
using System.IO;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// PayLoadSerialization class is use to convert Object into XML and vice versa
    /// </summary>
    public class PayloadSerialization
    {
        /// <summary>
        /// Serializes to XML.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns></returns>
        public static string SerializeToXml(object obj, out string serializer)
        {
            // The assembly-qualified name without version is kept as the serializer string so the
            // same type can be resolved again when the XML is read back.
            serializer = string.Format("{0}, {1}", obj.GetType().FullName, obj.GetType().Assembly.GetName().Name);
            // Resolving the name just built can still fail for types in assemblies Type.GetType
            // cannot find, which makes the method return null.
            Type objectType = Type.GetType(serializer);
            if (objectType != null)
            {
                var s = new XmlSerializer(objectType);
                using (var sw = new StringWriter())
                {
                    s.Serialize(sw, obj);
                    return sw.ToString();
                }
            }

            // Null here means the type could not be resolved, not that serialization failed;
            // XmlSerializer errors propagate as exceptions.
            return null;
        }

        /// <summary>
        /// Deserializes from XML.
        /// </summary>
        /// <typeparam name="T">Type of the required object</typeparam>
        /// <param name="xml">The XML.</param>
        /// <param name="payloadSerializer">The payload serializer.</param>
        /// <returns>Object of the specified type</returns>
        public static T DeserializeFromXml<T>(string xml, string payloadSerializer)
        {
            // An unresolvable type name gives default(T), so callers receive null for reference
            // types.
            Type objectType = Type.GetType(payloadSerializer);
            T result = default(T);
            if (objectType != null)
            {
                var s = new XmlSerializer(objectType);
                using (TextReader str = new StringReader(xml))
                {
                    // The cast throws if the stored type is not T, even though deserialization
                    // itself succeeded.
                    result = (T)s.Deserialize(str);
                }
            }

            return result;
        }

        /// <summary>
        /// Deserializes from XML.
        /// </summary>        
        /// <param name="xml">The XML.</param>
        /// <param name="payloadSerializer">The payload serializer.</param>
        /// <returns>Object</returns>
        public static object DeserializeFromXml(string xml, string payloadSerializer)
        {
            // Same lookup as the generic overload, but returns whatever type the stored name
            // resolves to.
            Type objectType = Type.GetType(payloadSerializer);
            object result = null;
            if (objectType != null)
            {
                var s = new XmlSerializer(objectType);
                using (TextReader str = new StringReader(xml))
                {
                    result = s.Deserialize(str);
                }
            }

            return result;
        }
    }
}
