/*
 * Holds an SSL relay address message: a string attribute named addresstype plus a string carried
 * as the element's own value, both described in a static descriptor table that Fields and
 * FieldLookup share across all instances. Values come in only through the Object overload of
 * setField and go out only through getObjectField, and the bool and int paths accept no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
	public sealed class TSSLRelayAddress : BaseXmlMessage, XmlMessage {
		public String addresstype;
		public String SSLRelayAddress;

		private static readonly FieldDescriptor[] fields = { new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("SSLRelayAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };

		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		/// <summary>
		/// Built from fields during static initialization, so it must stay declared after fields. A
		/// repeated XmlTag would make ToDictionary throw.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public Dictionary<String, FieldDescriptor> FieldLookup {
			get { return fieldLookup; }
		}

		public bool setField(String fieldName, bool value) {
		    return false;
		}

		public bool setField(String fieldName, int value) {
		    return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("addresstype".Equals(fieldName)) {
				addresstype = (String)value;
				return true;
			}
			if ("SSLRelayAddress".Equals(fieldName)) {
				SSLRelayAddress = (String)value;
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

		public Object getObjectField(String fieldName) {
			if ("addresstype".Equals(fieldName))
				return addresstype;
			if ("SSLRelayAddress".Equals(fieldName))
				return SSLRelayAddress;

			throw new ArgumentException();
		}
	}
}
