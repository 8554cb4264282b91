/*
 * Holds a server-address element: two attributes, addresstype and protocol, plus the element text.
 * Each is set and read by its exact tag name through setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Address of the server to connect to, its kind and protocol as attributes.
	/// </summary>
	public sealed class TServerAddress : BaseXmlMessage, XmlMessage {
		public String addresstype;
		public String protocol;
		public String ServerAddress;

		/// <summary>
		/// Three string entries in declaration order; each tag must be unique, since fieldLookup
		/// below builds a dictionary from them.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("protocol", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ServerAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Every field is a string, so the bool and int overloads return false for all names.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// The tests run in order and stop at the first match; a null value clears the field, and a
		/// non-string value throws InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("addresstype".Equals(fieldName)) { addresstype = (String)value; return true; }
			if ("protocol".Equals(fieldName)) { protocol = (String)value; return true; }
			if ("ServerAddress".Equals(fieldName)) { ServerAddress = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unknown names, including ones that differ only in case, throw ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("addresstype".Equals(fieldName)) { return addresstype; }
			if ("protocol".Equals(fieldName)) { return protocol; }
			if ("ServerAddress".Equals(fieldName)) { return ServerAddress; }
			throw new ArgumentException();
		}
	}
}
