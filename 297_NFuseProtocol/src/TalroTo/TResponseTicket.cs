/*
 * Keeps the response's fields and exposes them by name: XmlMarshall's parser finds each child
 * element through FieldLookup and hands setField a string or nested message, and
 * XMessageEnumeration reads them back through getObjectField in descriptor order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// Answer to RequestTicket: the ticket, its version and the issuing authority, or an error id.
	/// </summary>
	public sealed class TResponseTicket : BaseXmlMessage, XmlMessage {
		public String ErrorId;
		public TTicket Ticket;
		public String TicketVersion;
		public TAuthorityID AuthorityID;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("AuthorityID", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		/// <summary>
		/// Built once per type; a duplicate XmlTag among the descriptors would make ToDictionary
		/// throw while the type initializes.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// This type has no bool or int descriptor, so the parser's SetValue never calls these
		/// overloads for it; false means the name was not taken.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Casts without checking: a value of another type throws InvalidCastException, null clears
		/// the field, and an unknown name returns false, which the parser ignores.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
			if ("Ticket".Equals(fieldName)) { Ticket = (TTicket)value; return true; }
			if ("TicketVersion".Equals(fieldName)) { TicketVersion = (String)value; return true; }
			if ("AuthorityID".Equals(fieldName)) { AuthorityID = (TAuthorityID)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("ErrorId".Equals(fieldName)) { return ErrorId; }
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			if ("TicketVersion".Equals(fieldName)) { return TicketVersion; }
			if ("AuthorityID".Equals(fieldName)) { return AuthorityID; }
			throw new ArgumentException();
		}
	}
}
