/*
 * Collects TTicket structs into the Ticket array, one per setField call, and getObjectField
 * returns that array as stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Tickets of the sessions that a disconnect or logoff request names.
	/// </summary>
	public sealed class TTickets : BaseXmlMessage, XmlMessage {
		/// <summary>
		/// Null until the first ticket is set.
		/// </summary>
		public TTicket[] Ticket;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Ticket", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// There are no value-type fields, so this returns false for every name.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			// Casts to TTicket, so a wrong type throws InvalidCastException; the array goes to
			// ExtendArray by reference, so the call may replace it.
			if ("Ticket".Equals(fieldName)) { ExtendArray(ref Ticket, (TTicket)value); return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Other names throw ArgumentException rather than returning null.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			throw new ArgumentException();
		}
	}
}
