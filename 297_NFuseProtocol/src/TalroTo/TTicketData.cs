/*
 * Gathers repeated child elements into one array: every value passed to setField for Value is
 * appended with ExtendArray, so the array follows the order of calls, which the parser makes in
 * document order, and stays null until the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// Named values that a ticket request asks the authority to hold.
	/// </summary>
	public sealed class TTicketData : BaseXmlMessage, XmlMessage {
		public TValue[] Value;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Value", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
			// A null is appended like any other entry and is later skipped by XMessageEnumeration;
			// a value of another type throws InvalidCastException before anything is appended.
			if ("Value".Equals(fieldName)) { ExtendArray(ref Value, (TValue)value); return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Value".Equals(fieldName)) { return Value; }
			throw new ArgumentException();
		}
	}
}
