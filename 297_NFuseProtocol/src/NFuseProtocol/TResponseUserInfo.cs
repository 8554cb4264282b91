/*
 * Holds the reply to a user-info request, with ErrorId, BrowserError, MPSError and RemedyHint
 * beside the identity result. All of them are set and read by tag name through setField and
 * getObjectField. The descriptor table lists them in this order, and fieldLookup indexes that
 * table by tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Answer to RequestUserInfo: the user's identity, or an error.
	/// </summary>
	public sealed class TResponseUserInfo : BaseXmlMessage, XmlMessage {
		public String ErrorId;
		public String BrowserError;
		public TMPSError MPSError;
		/// <summary>
		/// Null until a hint arrives; several RemedyHint elements come in one per setField call.
		/// </summary>
		public String[] RemedyHint;
		public TUserIdentityInfo UserIdentityInfo;

		/// <summary>
		/// Must stay above fieldLookup, whose initializer reads it, because static fields
		/// initialize in text order.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("UserIdentityInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
		/// Scalars and structs are overwritten, so a second ErrorId or MPSError replaces the first,
		/// while each RemedyHint is passed to ExtendArray with the array by reference.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
			if ("BrowserError".Equals(fieldName)) { BrowserError = (String)value; return true; }
			if ("MPSError".Equals(fieldName)) { MPSError = (TMPSError)value; return true; }
			if ("RemedyHint".Equals(fieldName)) { ExtendArray(ref RemedyHint, (String)value); return true; }
			if ("UserIdentityInfo".Equals(fieldName)) { UserIdentityInfo = (TUserIdentityInfo)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unknown names throw ArgumentException; a known field that was never set comes back as
		/// null.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("ErrorId".Equals(fieldName)) { return ErrorId; }
			if ("BrowserError".Equals(fieldName)) { return BrowserError; }
			if ("MPSError".Equals(fieldName)) { return MPSError; }
			if ("RemedyHint".Equals(fieldName)) { return RemedyHint; }
			if ("UserIdentityInfo".Equals(fieldName)) { return UserIdentityInfo; }
			throw new ArgumentException();
		}
	}
}
