/*
 * Holds a ticket type as the element's own text, set and read under the single name TicketType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Kind of ticket that a ticket request asks for.
	/// </summary>
	public sealed class TTicketType : BaseXmlMessage, XmlMessage {
		public String TicketType;

		/// <summary>
		/// A single UM_CURRENT_ELEMENT_VALUE entry, which must stay above fieldLookup because that
		/// initializer reads it during static initialization.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("TicketType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
		/// Accepts only TicketType, and anything else returns false; a null value clears the field.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("TicketType".Equals(fieldName)) { TicketType = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// Always throws ArgumentException, since there is no bool, int or int array field.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("TicketType".Equals(fieldName)) { return TicketType; }
			throw new ArgumentException();
		}
	}
}
