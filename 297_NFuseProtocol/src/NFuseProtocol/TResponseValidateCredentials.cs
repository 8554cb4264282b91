/*
 * Holds the reply to a credential check. Strings and structs travel through the Object overload of
 * setField and through getObjectField. The bool ShowPasswordExpiryWarning and the int
 * DaysUntilPasswordExpiry each have their own typed setter and getter, so a caller must pick the
 * accessor by the descriptor's FieldType. All lookups use exact, case-sensitive tag names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Answer to RequestValidateCredentials: an error for refused credentials, else the password
	/// expiry warning and, when asked, the user's identity.
	/// </summary>
	public sealed class TResponseValidateCredentials : BaseXmlMessage, XmlMessage {
		public String ErrorId;
		public String BrowserError;
		public TMPSError MPSError;
		public String[] RemedyHint;
		/// <summary>
		/// False until set, so a reply without this element leaves it false.
		/// </summary>
		public bool ShowPasswordExpiryWarning;
		/// <summary>
		/// Zero until set, so an absent value can't be told apart from an explicit 0 in the
		/// message.
		/// </summary>
		public int DaysUntilPasswordExpiry;
		public TUserIdentityInfo UserIdentityInfo;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ShowPasswordExpiryWarning", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("DaysUntilPasswordExpiry", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("UserIdentityInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Only ShowPasswordExpiryWarning is accepted; every other name returns false and changes
		/// nothing.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			if ("ShowPasswordExpiryWarning".Equals(fieldName)) { ShowPasswordExpiryWarning = value; return true; }
			return false;
		}

		/// <summary>
		/// Only DaysUntilPasswordExpiry is accepted; the value is stored as given, with no range
		/// check.
		/// </summary>
		public bool setField(String fieldName, int value) {
			if ("DaysUntilPasswordExpiry".Equals(fieldName)) { DaysUntilPasswordExpiry = value; return true; }
			return false;
		}

		/// <summary>
		/// Doesn't handle the bool and int fields: a boxed value for them returns false, so they
		/// must go through their typed overloads.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
			if ("BrowserError".Equals(fieldName)) { BrowserError = (String)value; return true; }
			if ("MPSError".Equals(fieldName)) { MPSError = (TMPSError)value; return true; }
			if ("RemedyHint".Equals(fieldName)) { ExtendArray(ref RemedyHint, (String)value); return true; }
			if ("UserIdentityInfo".Equals(fieldName)) { UserIdentityInfo = (TUserIdentityInfo)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) {
			if ("ShowPasswordExpiryWarning".Equals(fieldName)) { return ShowPasswordExpiryWarning; }
			throw new ArgumentException();
		}

		public int getIntField(String fieldName) {
			if ("DaysUntilPasswordExpiry".Equals(fieldName)) { return DaysUntilPasswordExpiry; }
			throw new ArgumentException();
		}

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Also leaves out the bool and int fields, so asking for them here throws
		/// ArgumentException, as any unknown name does.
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
