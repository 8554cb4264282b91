/*
 * Holds a ticket message: a string tag attribute and the ticket string carried as the element's
 * own value, both described in a static table that all instances share. Strings enter through the
 * Object overload of setField and are read through getObjectField, and every other setter and
 * getter accepts no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
	public sealed class TTicket : BaseXmlMessage, XmlMessage {
		public String tag;
		public String Ticket;

		private static readonly FieldDescriptor[] fields = { new FieldDescriptor("tag", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public Dictionary<String, FieldDescriptor> FieldLookup {
			get { return fieldLookup; }
		}

		public bool setField(String fieldName, bool value)
		{
		    return false;
		}

		public bool setField(String fieldName, int value)
		{
		    return false;
		}

		/// <summary>
		/// Matching is case-sensitive, so "Tag" returns false. A non-string value throws
		/// InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("tag".Equals(fieldName)) {
				tag = (String)value;
				return true;
			}
			if ("Ticket".Equals(fieldName)) {
				Ticket = (String)value;
				return true;
			}
			return false;
		}

		public bool getBooleanField(String fieldName) {
			throw new ArgumentException();
		}

		public int getIntField(String fieldName) {
			throw new ArgumentException();
		}

		public int[] getIntArrayField(String fieldName) {
			throw new ArgumentException();
		}

		/// <summary>
		/// An unset field returns null, and an unknown name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("tag".Equals(fieldName))
				return tag;
			if ("Ticket".Equals(fieldName))
				return Ticket;

			throw new ArgumentException();
		}
	}
}
