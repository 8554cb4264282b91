/*
 * Converts objects to and from XML with XmlSerializer, using the object's runtime type when
 * writing and T when reading.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServicesClients.Utilities
{
	public static class Serialization
	{
		private static readonly UTF8Encoding UTF8EncodingWithoutBOM = new UTF8Encoding(false);

		public static string SerializeToXml(object data)
		{
			// The UTF-8 bytes are written without a byte-order mark, so decoding them back gives a
			// string that starts with the XML declaration, not a U+FEFF character.
			using (var ms = new MemoryStream())
			using (var txtWriter = new XmlTextWriter(ms, UTF8EncodingWithoutBOM))
			{
				var serializer = new XmlSerializer(data.GetType());
				serializer.Serialize(txtWriter, data);
				txtWriter.Flush();
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		public static T DeserializeXml<T>(string xml)
		{
			using (var stringReader = new StringReader(xml))
			{
				var serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(stringReader);
			}
		}
	}
}
