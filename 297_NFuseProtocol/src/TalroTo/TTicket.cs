/*
 * Carries one ticket string and its kind: the parser sets the attribute field only when the
 * attribute is present but sets the element-value field on every parse, from the element's whole
 * text, empty when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// Ticket issued by the ticket authority, with its kind in the ticketType attribute.
	/// </summary>
	public sealed class TTicket : BaseXmlMessage, XmlMessage {
		public String ticketType;
		public String Ticket;

		/// <summary>
		/// XMessageEnumeration ignores the XmlType and yields these two fields in this order as
		/// plain string elements, skipping either while it is null.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ticketType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
		/// Strings only: another type throws InvalidCastException, and an unknown name returns
		/// false with both fields unchanged.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ticketType".Equals(fieldName)) { ticketType = (String)value; return true; }
			if ("Ticket".Equals(fieldName)) { Ticket = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("ticketType".Equals(fieldName)) { return ticketType; }
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			throw new ArgumentException();
		}
	}
}
