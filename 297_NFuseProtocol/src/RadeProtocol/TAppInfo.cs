/*
 * Describes an application for the streaming protocol as two name strings plus a nested
 * server-address message, and lets the XML runtime read and write them by name. The descriptor
 * table fixes their order and kinds, fieldLookup indexes it by tag, and setField and
 * getObjectField switch on the same three names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	/// <summary>
	/// Application that a streaming client reports on: its names and the server address it used.
	/// </summary>
	public sealed class TAppInfo : BaseXmlMessage, XmlMessage {
		public String InName;
		public String FName;
		public TServerAddress ServerAddress;

		/// <summary>
		/// ServerAddress is the only structure entry, matching the TServerAddress cast in setField.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("FName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
			if ("InName".Equals(fieldName)) { InName = (String)value; return true; }
			if ("FName".Equals(fieldName)) { FName = (String)value; return true; }
			// A value that is not a TServerAddress throws InvalidCastException. Null is accepted
			// and clears the reference.
			if ("ServerAddress".Equals(fieldName)) { ServerAddress = (TServerAddress)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unset fields come back null; an unknown name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("InName".Equals(fieldName)) { return InName; }
			if ("FName".Equals(fieldName)) { return FName; }
			if ("ServerAddress".Equals(fieldName)) { return ServerAddress; }
			throw new ArgumentException();
		}
	}
}
