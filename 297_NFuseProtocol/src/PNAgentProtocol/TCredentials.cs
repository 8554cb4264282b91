/*
 * Holds the credentials part of a PNAgent request and exposes its four values to the XML runtime
 * by name. The static descriptor table lists the fields in order with their value and XML kinds. A
 * dictionary built from that table indexes them by XML tag, and setField and getObjectField switch
 * on the same name strings. Password and Domain are nested messages; UserName and AnonymousUser
 * are plain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
	/// <summary>
	/// Credentials of an agent request: user, password, domain and the anonymous marker.
	/// </summary>
	public sealed class TCredentials : BaseXmlMessage, XmlMessage {
		public String UserName;
		public TPassword Password;
		public TDomain Domain;
		public String AnonymousUser;

		/// <summary>
		/// Shared by every instance. It must stay declared before fieldLookup, because static
		/// initializers run in textual order and ToDictionary would otherwise be handed a null
		/// array.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Password", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("AnonymousUser", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
			// Names compare case-sensitively. A value of the wrong type throws
			// InvalidCastException, while null is accepted and clears the field.
			if ("UserName".Equals(fieldName)) { UserName = (String)value; return true; }
			if ("Password".Equals(fieldName)) { Password = (TPassword)value; return true; }
			if ("Domain".Equals(fieldName)) { Domain = (TDomain)value; return true; }
			if ("AnonymousUser".Equals(fieldName)) { AnonymousUser = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("UserName".Equals(fieldName)) { return UserName; }
			if ("Password".Equals(fieldName)) { return Password; }
			if ("Domain".Equals(fieldName)) { return Domain; }
			if ("AnonymousUser".Equals(fieldName)) { return AnonymousUser; }
			throw new ArgumentException();
		}
	}
}
