/*
 * Carries a single string, the element's own text, which is set and read under the name Encryption
 * through setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Encryption level of an application's sessions.
	/// </summary>
	public sealed class TEncryption : BaseXmlMessage, XmlMessage {
		public String Encryption;

		/// <summary>
		/// A one-entry table, so the lookup built from it holds just the Encryption tag.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Encryption", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
		/// Only the exact name Encryption is accepted; a null fieldName or any other name leaves
		/// the field unchanged and returns false.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Encryption".Equals(fieldName)) { Encryption = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// Always throws, since the type has no bool, int or int array field.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Encryption".Equals(fieldName)) { return Encryption; }
			throw new ArgumentException();
		}
	}
}
