/*
 * Holds a password string and its encoding attribute; TCredentials keeps one in its Password
 * field. Both values are strings, set through setField(Object) and read through getObjectField.
 * Any other name gets false from the setter or ArgumentException from the getter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// Password as the element text, with its encoding as an attribute.
	/// </summary>
	public sealed class TPassword : BaseXmlMessage, XmlMessage {
		public String encoding;
		public String Password;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("encoding", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Password", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
			// The encoding is stored as given. Nothing here decodes Password or checks it against
			// the encoding, so callers see the text exactly as it was set.
			if ("encoding".Equals(fieldName)) { encoding = (String)value; return true; }
			if ("Password".Equals(fieldName)) { Password = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns the stored string. A null result means the field was never set or was set to
		/// null.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("encoding".Equals(fieldName)) { return encoding; }
			if ("Password".Equals(fieldName)) { return Password; }
			throw new ArgumentException();
		}
	}
}
