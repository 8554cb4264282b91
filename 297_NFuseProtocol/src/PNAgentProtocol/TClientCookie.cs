/*
 * Holds one client cookie: a name attribute and the element's text, each mapped to a string field
 * and reached through setField and getObjectField by exact tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
	/// <summary>
	/// Cookie that the client hands back: the name attribute and the value as element text.
	/// </summary>
	public sealed class TClientCookie : BaseXmlMessage, XmlMessage {
		public String name;
		public String ClientCookie;

		/// <summary>
		/// Declared before fieldLookup, whose initializer reads it, because static fields
		/// initialize in text order.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ClientCookie", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Both fields are strings, so the bool and int overloads return false for every name.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// A null value clears a field, a non-string value throws InvalidCastException, and other
		/// names return false.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("name".Equals(fieldName)) { name = (String)value; return true; }
			if ("ClientCookie".Equals(fieldName)) { ClientCookie = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// A field never set reads as null; an unknown name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("name".Equals(fieldName)) { return name; }
			if ("ClientCookie".Equals(fieldName)) { return ClientCookie; }
			throw new ArgumentException();
		}
	}
}
