/*
 * Wraps the ErrorId string of a ticket-authority error for the XML runtime, using a one-entry
 * descriptor table, a lookup keyed by its tag, and the name checks in setField and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// Error answer of the ticket authority.
	/// </summary>
	public sealed class TResponseError : BaseXmlMessage, XmlMessage {
		public String ErrorId;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// There is no boolean or integer field, so both overloads refuse every name with false.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Matches "ErrorId" case-sensitively. A non-string value throws InvalidCastException, and
		/// other names return false.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Null until ErrorId is set; every other name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("ErrorId".Equals(fieldName)) { return ErrorId; }
			throw new ArgumentException();
		}
	}
}
