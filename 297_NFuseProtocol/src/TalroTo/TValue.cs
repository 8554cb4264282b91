/*
 * One named string value: the parser sets name from the element's attribute when present and Value
 * from the element's whole text on every parse, and XMessageEnumeration yields them as two string
 * elements, name first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// One named value held with a ticket.
	/// </summary>
	public sealed class TValue : BaseXmlMessage, XmlMessage {
		public String name;
		public String Value;

		/// <summary>
		/// Descriptor order sets enumeration order only; each XmlType decides where the parser
		/// looks for the value.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Value", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Any non-string value throws InvalidCastException at the cast; names other than these two
		/// return false.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("name".Equals(fieldName)) { name = (String)value; return true; }
			if ("Value".Equals(fieldName)) { Value = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("name".Equals(fieldName)) { return name; }
			if ("Value".Equals(fieldName)) { return Value; }
			throw new ArgumentException();
		}
	}
}
