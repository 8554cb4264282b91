/*
 * Holds a session-reset request of the streaming protocol and moves its seven fields to and from
 * the XML runtime by name. Five fields are plain strings; AppInfo and UserId are nested messages
 * whose own classes handle their inner elements. The descriptor table fixes field order and kinds,
 * and fieldLookup indexes it by XML tag. setField and getObjectField test the names one by one in
 * that same order, stopping at the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	/// <summary>
	/// Asks the farm to reset a streamed session for the user.
	/// </summary>
	public sealed class TRequestResetSession : BaseXmlMessage, XmlMessage {
		public String Routing;
		public String SessionId;
		public String ClientId;
		public String ClientName;
		public TAppInfo AppInfo;
		public String LicenseType;
		public TUserId UserId;

		/// <summary>
		/// Seven entries, one per public field. A field added here must also be added to setField
		/// and getObjectField, or the name lookup and the two switches fall out of step.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("LicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("UserId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
		/// Strings are cast directly, while AppInfo and UserId need TAppInfo and TUserId objects;
		/// any other type throws InvalidCastException. An unknown name returns false and changes
		/// nothing.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Routing".Equals(fieldName)) { Routing = (String)value; return true; }
			if ("SessionId".Equals(fieldName)) { SessionId = (String)value; return true; }
			if ("ClientId".Equals(fieldName)) { ClientId = (String)value; return true; }
			if ("ClientName".Equals(fieldName)) { ClientName = (String)value; return true; }
			if ("AppInfo".Equals(fieldName)) { AppInfo = (TAppInfo)value; return true; }
			if ("LicenseType".Equals(fieldName)) { LicenseType = (String)value; return true; }
			if ("UserId".Equals(fieldName)) { UserId = (TUserId)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unset fields come back null; an unknown name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("Routing".Equals(fieldName)) { return Routing; }
			if ("SessionId".Equals(fieldName)) { return SessionId; }
			if ("ClientId".Equals(fieldName)) { return ClientId; }
			if ("ClientName".Equals(fieldName)) { return ClientName; }
			if ("AppInfo".Equals(fieldName)) { return AppInfo; }
			if ("LicenseType".Equals(fieldName)) { return LicenseType; }
			if ("UserId".Equals(fieldName)) { return UserId; }
			throw new ArgumentException();
		}
	}
}
