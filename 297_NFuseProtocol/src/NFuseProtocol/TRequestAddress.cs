/*
 * Carries the twelve fields of one request message: nested structures, plain strings and two
 * repeated lists, Flags and ClientCookie. A generic XML reader or writer uses the descriptor table
 * to learn each field's type and XML form. It then routes values through setField(String, Object)
 * and getObjectField under the same names. Single fields are overwritten on each set, while the
 * repeated ones are handed to the inherited ExtendArray one item per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TRequestAddress : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public TName Name;
        public String ClientName;
        public TClientAddress ClientAddress;
        public TServerAddress ServerAddress;
        public String[] Flags;
        public TCredentials Credentials;
        public String ClientType;
        public TClientCookie[] ClientCookie;
        public String RetryKey;
        public String DeviceId;
        public TSessionSettings SessionSettings;
        public TSessionContext SessionContext;
        /// <summary>
        /// Each descriptor name must also appear as a branch in setField and getObjectField. A
        /// descriptor with no branch is refused by setField with false and makes getObjectField
        /// throw.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("Name", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientName", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientAddress", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ServerAddress", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("Flags", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("Credentials", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientType", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientCookie", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("RetryKey", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("DeviceId", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("SessionSettings", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("SessionContext", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME)
				    };
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }
        /// <summary>
        /// Lookup is by XmlTag, and any repeated tag among the twelve entries would make
        /// ToDictionary throw and fail type initialization.
        /// </summary>
        private static readonly Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// No field is boolean or int, so both typed overloads return false for every name.
        /// </summary>
        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Works as a linear chain of ordinal, case-sensitive comparisons, where a miss on all
        /// twelve names, or a null name, yields false. A value of the wrong runtime type throws
        /// InvalidCastException at the cast, leaving the field as it was.
        /// </summary>
        public bool setField(String fieldName, Object value) {
            if ("Name".Equals(fieldName)) {
                // Setting Name again replaces the earlier structure; only Flags and ClientCookie
                // go through ExtendArray.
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
            if ("ServerAddress".Equals(fieldName)) {
                ServerAddress = (TServerAddress) value;
                return true;
            }
            if ("Flags".Equals(fieldName)) {
                // Passed by ref since ExtendArray may swap in a new array, and Flags is null until
                // the first flag arrives.
                ExtendArray(ref this.Flags, (String) value);
                return true;
            }
            if ("Credentials".Equals(fieldName)) {
                Credentials = (TCredentials) value;
                return true;
            }
            if ("ClientType".Equals(fieldName)) {
                ClientType = (String) value;
                return true;
            }
            if ("ClientCookie".Equals(fieldName)) {
                // ClientCookie is handed to ExtendArray the same way as Flags, one TClientCookie
                // per call, and stays null if none is ever set.
                ExtendArray(ref this.ClientCookie, (TClientCookie) value);
                return true;
            }
            if ("RetryKey".Equals(fieldName)) {
                RetryKey = (String) value;
                return true;
            }
            if ("DeviceId".Equals(fieldName)) {
                DeviceId = (String) value;
                return true;
            }
            if ("SessionSettings".Equals(fieldName)) {
                SessionSettings = (TSessionSettings) value;
                return true;
            }
            if ("SessionContext".Equals(fieldName)) {
                SessionContext = (TSessionContext) value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The typed getters throw ArgumentException for every name, since every field here is read
        /// through getObjectField.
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
        /// Returns the stored reference, or null for anything never set. A name absent from the
        /// chain below, null included, throws ArgumentException.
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
            if ("ServerAddress".Equals(fieldName)) {
                return ServerAddress;
            }
            if ("Flags".Equals(fieldName)) {
                // The live Flags array comes back, so a caller writing into it alters this
                // message.
                return Flags;
            }
            if ("Credentials".Equals(fieldName)) {
                return Credentials;
            }
            if ("ClientType".Equals(fieldName)) {
                return ClientType;
            }
            if ("ClientCookie".Equals(fieldName)) {
                return ClientCookie;
            }
            if ("RetryKey".Equals(fieldName)) {
                return RetryKey;
            }
            if ("DeviceId".Equals(fieldName)) {
                return DeviceId;
            }
            if ("SessionSettings".Equals(fieldName)) {
                return SessionSettings;
            }
            if ("SessionContext".Equals(fieldName)) {
                return SessionContext;
            }
            // Unlike setField's false, an unknown name here is an error.
            throw new ArgumentException();
        }

    }
}
