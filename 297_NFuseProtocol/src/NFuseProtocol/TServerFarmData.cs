/*
 * Holds one farm name as a text value, set and read through the single tag ServerFarmName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// One farm served by the XML service.
	/// </summary>
	public sealed class TServerFarmData : BaseXmlMessage, XmlMessage {
		public String ServerFarmName;

		/// <summary>
		/// One descriptor, so fieldLookup holds one key.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ServerFarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Returns false for every name, since the type has no bool or int field.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// A second ServerFarmName overwrites the first; null clears the field, and other types
		/// throw InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ServerFarmName".Equals(fieldName)) { ServerFarmName = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Any other name, or a null name, throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("ServerFarmName".Equals(fieldName)) { return ServerFarmName; }
			throw new ArgumentException();
		}
	}
}
