/*
 * Represents a subscription status message made of three text-valued strings, described once in a
 * static table that all instances share. Values enter only through the Object overload of setField
 * and leave only through getObjectField. The bool and int overloads and getters accept no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
	public sealed class TStatus : BaseXmlMessage, XmlMessage {
		public String InName;
		public String SubscriptionStatus;
		public String SubscriptionStatusMessage;

		private static readonly FieldDescriptor[] fields = { new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("SubscriptionStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("SubscriptionStatusMessage", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		/// <summary>
		/// Keyed by each descriptor's XmlTag and built after fields in textual order. A repeated
		/// tag would throw during type initialization.
		/// </summary>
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
		/// Unknown or null names return false without changing state. A non-string value throws
		/// InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("InName".Equals(fieldName)) {
				InName = (String)value;
				return true;
			}
			if ("SubscriptionStatus".Equals(fieldName)) {
				SubscriptionStatus = (String)value;
				return true;
			}
			if ("SubscriptionStatusMessage".Equals(fieldName)) {
				SubscriptionStatusMessage = (String)value;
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
		/// Unset fields return null. An unknown name throws instead of returning false as setField
		/// does.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("InName".Equals(fieldName))
				return InName;
			if ("SubscriptionStatus".Equals(fieldName))
				return SubscriptionStatus;
			if ("SubscriptionStatusMessage".Equals(fieldName))
				return SubscriptionStatusMessage;

			throw new ArgumentException();
		}
	}
}
