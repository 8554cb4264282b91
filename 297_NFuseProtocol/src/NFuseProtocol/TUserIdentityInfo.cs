/*
 * Holds a user identity: an array of TID structs filled one per setField call, with ErrorId and
 * MPSError beside it, all reached by exact tag name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Ids that identify the user, or the error that kept them from being found.
	/// </summary>
	public sealed class TUserIdentityInfo : BaseXmlMessage, XmlMessage {
		/// <summary>
		/// Null until the first ID arrives.
		/// </summary>
		public TID[] ID;
		public String ErrorId;
		public TMPSError MPSError;

		/// <summary>
		/// ID and MPSError are struct entries and ErrorId is a text value; tags must be unique for
		/// fieldLookup's ToDictionary to succeed.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
		/// Each ID is passed with the array by reference to ExtendArray, while ErrorId and MPSError
		/// are overwritten on each call; wrong types throw InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ID".Equals(fieldName)) { ExtendArray(ref ID, (TID)value); return true; }
			if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
			if ("MPSError".Equals(fieldName)) { MPSError = (TMPSError)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// A field never set returns null; unknown names throw ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("ID".Equals(fieldName)) { return ID; }
			if ("ErrorId".Equals(fieldName)) { return ErrorId; }
			if ("MPSError".Equals(fieldName)) { return MPSError; }
			throw new ArgumentException();
		}
	}
}
