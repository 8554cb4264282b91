/*
 * Saves a string-to-string property store as indented XML, one Property element per entry with the
 * key in its Name attribute, and loads that XML back. Deserialize writes into the store it is
 * given without clearing it, so loading into a non-empty store merges entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Obrotro.Velbelia.AnswerFile
{
    /// <summary>
    /// Writes a property store to an answer file and reads one back, as
    /// &lt;Properties&gt;&lt;Property Name="..."&gt;value&lt;/Property&gt;...&lt;/Properties&gt;.
    /// </summary>
    internal static class PropertyStoreSerializer
    {
        public static void Serialize(TextWriter writer, IDictionary<string, string> propertyStore)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter xml = XmlWriter.Create(writer, settings))
            {
                xml.WriteStartElement("Properties");
                foreach (KeyValuePair<string, string> property in propertyStore)
                {
                    xml.WriteStartElement("Property");
                    xml.WriteAttributeString("Name", property.Key);
                    // A null value is written as an empty element, so it reads back as an empty
                    // string, not null.
                    xml.WriteString(property.Value ?? string.Empty);
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }

        public static void Deserialize(TextReader reader, IDictionary<string, string> propertyStore)
        {
            XmlDocument document = new XmlDocument();
            document.Load(reader);
            foreach (XmlElement property in document.SelectNodes("/Properties/Property"))
            {
                // Indexer assignment means a later Property with the same Name overwrites an
                // earlier one.
                propertyStore[property.GetAttribute("Name")] = property.InnerText;
            }
        }
    }
}
