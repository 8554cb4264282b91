/*
 * Holds a MachineControlProtocol ClientAddress element as two strings, the address and its
 * addresstype, reachable by name through the static descriptor table and the setField and
 * getObjectField accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// Address of the client device, its kind in the addresstype attribute.
	/// </summary>
	public sealed class TClientAddress : BaseXmlMessage, XmlMessage {
		public String addresstype;
		public String ClientAddress;

		/// <summary>
		/// Names are case-sensitive: the attribute is the lower-case "addresstype", while the
		/// element text field is "ClientAddress", and setField and getObjectField compare with
		/// exactly these spellings.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ClientAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
			if ("addresstype".Equals(fieldName)) { addresstype = (String)value; return true; }
			if ("ClientAddress".Equals(fieldName)) { ClientAddress = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// No field is boolean or integer, so these getters throw ArgumentException for any name,
		/// including the two string fields.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unknown names throw, whereas setField returns false for them.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("addresstype".Equals(fieldName)) { return addresstype; }
			if ("ClientAddress".Equals(fieldName)) { return ClientAddress; }
			throw new ArgumentException();
		}
	}
}
