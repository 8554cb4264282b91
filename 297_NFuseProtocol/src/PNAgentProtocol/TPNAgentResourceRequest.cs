/*
 * Carries a PNAgent launch request between its public fields and the XML runtime. The descriptor
 * table gives eight fields in document order: Credentials is a nested message, ClientType is a
 * string array and ClientCookie is an array of cookie messages. fieldLookup indexes these by XML
 * tag. setField assigns scalars and nested messages directly but hands the two array fields to
 * ExtendArray, while getObjectField returns each field as it stands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
	/// <summary>
	/// Launch request of a PNAgent client: the resource (or, with a host id, the session) to launch,
	/// the user's credentials and logon method, the client's name, address and types, and its cookies.
	/// </summary>
	public sealed class TPNAgentResourceRequest : BaseXmlMessage, XmlMessage {
		public String Resource;
		public TCredentials Credentials;
		public String LogonMethod;
		public String ClientName;
		public String ClientAddress;
		/// <summary>
		/// Starts null and is changed only through ExtendArray in setField, which receives it by
		/// ref so it can replace the array reference.
		/// </summary>
		public String[] ClientType;
		public String HostId;
		public TClientCookie[] ClientCookie;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Resource", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("LogonMethod", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientAddress", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("HostId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientCookie", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		/// <summary>
		/// Built once from fields during type initialization, where a repeated tag would throw.
		/// Nothing in this class alters either table afterwards.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// No field here is bool or int, so both overloads reject every name with false.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("Resource".Equals(fieldName)) { Resource = (String)value; return true; }
			if ("Credentials".Equals(fieldName)) { Credentials = (TCredentials)value; return true; }
			if ("LogonMethod".Equals(fieldName)) { LogonMethod = (String)value; return true; }
			if ("ClientName".Equals(fieldName)) { ClientName = (String)value; return true; }
			if ("ClientAddress".Equals(fieldName)) { ClientAddress = (String)value; return true; }
			// Instead of assigning, each call passes one string to ExtendArray. The cast runs
			// first, so a non-string value throws InvalidCastException and leaves ClientType as it
			// was.
			if ("ClientType".Equals(fieldName)) { ExtendArray(ref ClientType, (String)value); return true; }
			if ("HostId".Equals(fieldName)) { HostId = (String)value; return true; }
			if ("ClientCookie".Equals(fieldName)) { ExtendArray(ref ClientCookie, (TClientCookie)value); return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Resource".Equals(fieldName)) { return Resource; }
			if ("Credentials".Equals(fieldName)) { return Credentials; }
			if ("LogonMethod".Equals(fieldName)) { return LogonMethod; }
			if ("ClientName".Equals(fieldName)) { return ClientName; }
			if ("ClientAddress".Equals(fieldName)) { return ClientAddress; }
			// Returns the array itself rather than a copy, so a caller's changes to its elements
			// are seen by this message. The result is null when no element was ever set.
			if ("ClientType".Equals(fieldName)) { return ClientType; }
			if ("HostId".Equals(fieldName)) { return HostId; }
			if ("ClientCookie".Equals(fieldName)) { return ClientCookie; }
			throw new ArgumentException();
		}
	}
}
