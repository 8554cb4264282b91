/*
 * Carries six message fields: nested Name, ClientAddress, Credentials and SessionContext
 * structures, a ClientName string and a repeated ClientCookie list. Generic XML code looks up a
 * descriptor by tag, then moves the value through setField(String, Object) or getObjectField under
 * the same name. Single fields are overwritten on each set, and ClientCookie items go one at a
 * time to the inherited ExtendArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TRequestDesktopAssignment : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public TName Name;
        public String ClientName;
        public TClientAddress ClientAddress;
        public TCredentials Credentials;
        public TClientCookie[] ClientCookie;
        public TSessionContext SessionContext;
        /// <summary>
        /// The field set is TRequestAddress's minus ServerAddress, Flags, ClientType, RetryKey,
        /// DeviceId and SessionSettings. The shared names keep the same types and XML kinds.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("Name", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientName", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientAddress", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("Credentials", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientCookie", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("SessionContext", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME)
				    };
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }
        /// <summary>
        /// Keyed by XmlTag and filled from fields, which must be initialized first; a repeated tag
        /// would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// All six fields are strings, structures or arrays, so both typed setters return false for
        /// any name.
        /// </summary>
        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Names are tested with ordinal, case-sensitive comparison, and null or unknown names
        /// return false. A value of the wrong type throws InvalidCastException before the field
        /// changes.
        /// </summary>
        public bool setField(String fieldName, Object value) {
            if ("Name".Equals(fieldName)) {
                Name = (TName) value;
                return true;
            }
            if ("ClientName".Equals(fieldName)) {
                ClientName = (String) value;
                return true;
            }
            if ("ClientAddress".Equals(fieldName)) {
                ClientAddress = (TClientAddress) value;
                return true;
            }
            if ("Credentials".Equals(fieldName)) {
                Credentials = (TCredentials) value;
                return true;
            }
            if ("ClientCookie".Equals(fieldName)) {
                // Passed by ref so ExtendArray can replace the array, and ClientCookie is null
                // until the first cookie is set.
                ExtendArray(ref this.ClientCookie, (TClientCookie) value);
                return true;
            }
            if ("SessionContext".Equals(fieldName)) {
                SessionContext = (TSessionContext) value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The typed getters throw ArgumentException for every name, matching the lack of boolean
        /// and int fields.
        /// </summary>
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
        /// Returns stored references, giving null for unset fields and the live ClientCookie array,
        /// while unknown names throw ArgumentException.
        /// </summary>
        public Object getObjectField(String fieldName) {
            if ("Name".Equals(fieldName)) {
                return Name;
            }
            if ("ClientName".Equals(fieldName)) {
                return ClientName;
            }
            if ("ClientAddress".Equals(fieldName)) {
                return ClientAddress;
            }
            if ("Credentials".Equals(fieldName)) {
                return Credentials;
            }
            if ("ClientCookie".Equals(fieldName)) {
                return ClientCookie;
            }
            if ("SessionContext".Equals(fieldName)) {
                return SessionContext;
            }
            throw new ArgumentException();
        }

    }
}
