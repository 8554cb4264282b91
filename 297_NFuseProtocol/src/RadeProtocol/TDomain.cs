/*
 * Maps a domain element of the streaming protocol to its type attribute and its text, and exposes
 * both to the XML runtime by name. The same two names key the descriptor table, the lookup built
 * from it, setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	/// <summary>
	/// Domain name as the element text, with its kind in the type attribute.
	/// </summary>
	public sealed class TDomain : BaseXmlMessage, XmlMessage {
		public String type;
		public String Domain;

		/// <summary>
		/// Declared ahead of fieldLookup so that the static initializer building the lookup finds
		/// this array already filled.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Domain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Neither field is bool or int, so these overloads always refuse with false.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("type".Equals(fieldName)) { type = (String)value; return true; }
			if ("Domain".Equals(fieldName)) { Domain = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns null for an unset field and throws ArgumentException for a name it does not
		/// know.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("type".Equals(fieldName)) { return type; }
			if ("Domain".Equals(fieldName)) { return Domain; }
			throw new ArgumentException();
		}
	}
}
