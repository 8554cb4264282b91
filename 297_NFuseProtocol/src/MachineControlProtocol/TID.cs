/*
 * Holds one user id and its type attribute; TCredentials gathers these in its ID array. The only
 * working accessor pair is setField(Object) and getObjectField, over the names type and ID. An
 * unknown name yields false on set and ArgumentException on get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// One id of the user, its kind in the type attribute.
	/// </summary>
	public sealed class TID : BaseXmlMessage, XmlMessage {
		public String type;
		public String ID;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
		/// Here the member ID is a single string, unlike the TID array of the same name on
		/// TCredentials.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("type".Equals(fieldName)) { type = (String)value; return true; }
			if ("ID".Equals(fieldName)) { ID = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("type".Equals(fieldName)) { return type; }
			if ("ID".Equals(fieldName)) { return ID; }
			throw new ArgumentException();
		}
	}
}
