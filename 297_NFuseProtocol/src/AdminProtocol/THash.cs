/*
 * Holds one AdminProtocol Hash element, the hash text and its type attribute, as two strings
 * reachable by name through the static descriptor table and the setField and getObjectField
 * accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace AdminProtocol
{
	/// <summary>
	/// Hash of a request's fields, the algorithm in the type attribute.
	/// </summary>
	public sealed class THash : BaseXmlMessage, XmlMessage {
		public String type;
		public String Hash;

		/// <summary>
		/// Each name here needs a matching branch in setField and getObjectField.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Hash", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// No field is boolean or integer, so both typed setters refuse every name with false, and
		/// the typed getters below throw ArgumentException for every name.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("type".Equals(fieldName)) { type = (String)value; return true; }
			if ("Hash".Equals(fieldName)) { Hash = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unlike setField, an unknown name throws instead of returning false.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("type".Equals(fieldName)) { return type; }
			if ("Hash".Equals(fieldName)) { return Hash; }
			throw new ArgumentException();
		}
	}
}
