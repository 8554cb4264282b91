/*
 * Describes the kind of an enumerated entry through a single string member, value, which is mapped
 * as an attribute. getObjectField returns that member for the name value and throws
 * ArgumentException for any other name. setField(Object) answers true for the name value and false
 * otherwise. The bool and int overloads always return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Kind of an enumerated entry (application, folder, content, session) in the value attribute.
	/// </summary>
	public sealed class TDataType : BaseXmlMessage, XmlMessage {
		public String value;

		/// <summary>
		/// This is the only entry, so the lookup built from it holds one key. The static table is
		/// shared by every instance.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("value", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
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

		public bool setField(String fieldName, Object value) {
			if ("value".Equals(fieldName)) { value = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("value".Equals(fieldName)) { return value; }
			throw new ArgumentException();
		}
	}
}
