/*
 * Holds the fields that name a session: two text values and a nested THostId struct, all set and
 * read by exact tag name. The struct arrives whole through setField, so it must be built before
 * this object receives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Names one existing session: the application, the host it runs on and the session id.
	/// </summary>
	public sealed class TSessionName : BaseXmlMessage, XmlMessage {
		public String InName;
		public THostId HostId;
		public String SessionId;

		/// <summary>
		/// The order is InName, HostId, SessionId, and HostId is the only struct entry.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("HostId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
		/// HostId must be a THostId or null, or the cast throws InvalidCastException; the reference
		/// passed in is stored as it is.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("InName".Equals(fieldName)) { InName = (String)value; return true; }
			if ("HostId".Equals(fieldName)) { HostId = (THostId)value; return true; }
			if ("SessionId".Equals(fieldName)) { SessionId = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns the stored HostId object itself; unknown names throw ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("InName".Equals(fieldName)) { return InName; }
			if ("HostId".Equals(fieldName)) { return HostId; }
			if ("SessionId".Equals(fieldName)) { return SessionId; }
			throw new ArgumentException();
		}
	}
}
