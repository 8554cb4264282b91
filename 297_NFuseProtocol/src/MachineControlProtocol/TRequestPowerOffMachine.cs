/*
 * Models the request to power off a named machine, together with who is asking and the session
 * context. Credentials, ClientAddress and SessionContext are separate message objects, each built
 * elsewhere and handed over whole through setField(Object). ClientName, DeviceId and MachineName
 * arrive as strings. getObjectField returns the stored references, so changes made to a returned
 * nested object show up in this request. Names outside the six listed make setField return false
 * and getObjectField throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// Asks the farm to power off the machine of a user's desktop.
	/// </summary>
	public sealed class TRequestPowerOffMachine : BaseXmlMessage, XmlMessage {
		public TCredentials Credentials;
		public String ClientName;
		public TClientAddress ClientAddress;
		public String DeviceId;
		public String MachineName;
		public TSessionContext SessionContext;

		/// <summary>
		/// Three UM_STRUCT entries and three UM_STRING entries. None is an array, so a second
		/// Credentials, ClientAddress or SessionContext value replaces the first.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("MachineName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
			if ("Credentials".Equals(fieldName)) { Credentials = (TCredentials)value; return true; }
			if ("ClientName".Equals(fieldName)) { ClientName = (String)value; return true; }
			// A value of the wrong class throws InvalidCastException before the assignment, so a
			// failed call leaves every earlier field unchanged.
			if ("ClientAddress".Equals(fieldName)) { ClientAddress = (TClientAddress)value; return true; }
			if ("DeviceId".Equals(fieldName)) { DeviceId = (String)value; return true; }
			if ("MachineName".Equals(fieldName)) { MachineName = (String)value; return true; }
			if ("SessionContext".Equals(fieldName)) { SessionContext = (TSessionContext)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Credentials".Equals(fieldName)) { return Credentials; }
			if ("ClientName".Equals(fieldName)) { return ClientName; }
			if ("ClientAddress".Equals(fieldName)) { return ClientAddress; }
			if ("DeviceId".Equals(fieldName)) { return DeviceId; }
			if ("MachineName".Equals(fieldName)) { return MachineName; }
			if ("SessionContext".Equals(fieldName)) { return SessionContext; }
			throw new ArgumentException();
		}
	}
}
