/*
 * Holds a RequestChangePassword message: three string fields for the user and the two passwords,
 * plus nested TDomain and THash objects. Its static descriptor table marks the nested ones as
 * UM_STRUCT and the strings as text values, and setField and getObjectField move each of the five
 * fields by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace AdminProtocol
{
	/// <summary>
	/// Asks the farm to change a user's password, with a hash of the fields that the farm checks.
	/// </summary>
	public sealed class TRequestChangePassword : BaseXmlMessage, XmlMessage {
		public String UserName;
		public TDomain Domain;
		public String OldPassword;
		public String NewPassword;
		public THash Hash;

		/// <summary>
		/// The string fields and the nested objects differ here only in their FieldType and
		/// XmlType; a field added to this table needs branches in setField and getObjectField,
		/// which otherwise return false or throw for its name.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("OldPassword", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("NewPassword", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Hash", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
		/// Domain and Hash take already built TDomain and THash objects; passing another type, such
		/// as the domain as a plain String, throws InvalidCastException. Null passes every cast and
		/// clears the field.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("UserName".Equals(fieldName)) { UserName = (String)value; return true; }
			if ("Domain".Equals(fieldName)) { Domain = (TDomain)value; return true; }
			if ("OldPassword".Equals(fieldName)) { OldPassword = (String)value; return true; }
			if ("NewPassword".Equals(fieldName)) { NewPassword = (String)value; return true; }
			if ("Hash".Equals(fieldName)) { Hash = (THash)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("UserName".Equals(fieldName)) { return UserName; }
			if ("Domain".Equals(fieldName)) { return Domain; }
			if ("OldPassword".Equals(fieldName)) { return OldPassword; }
			if ("NewPassword".Equals(fieldName)) { return NewPassword; }
			if ("Hash".Equals(fieldName)) { return Hash; }
			throw new ArgumentException();
		}
	}
}
