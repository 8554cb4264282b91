/*
 * Carries one application-data request: structures such as Scope, Group, Credentials,
 * ClientAddress and SessionContext, the strings ClientName and CRC, and five repeated lists.
 * Generic XML code reads each entry of the descriptor table, then stores or fetches the value
 * under the same name through setField(String, Object) and getObjectField. Scalar fields take the
 * last value set, while list fields are passed to the inherited ExtendArray one item per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TRequestAppData : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public TScope Scope;
        public String[] DesiredDetails;
        public TDesiredIconData[] DesiredIconData;
        public String[] AppName;
        public String[] ServerType;
        /// <summary>
        /// Unlike the single ClientType string in TRequestAddress, ClientType here is a string
        /// array and is described as UM_ARRAY_STRING.
        /// </summary>
        public String[] ClientType;
        public TGroup Group;
        public TCredentials Credentials;
        public String ClientName;
        public TClientAddress ClientAddress;
        public TSessionContext SessionContext;
        public String CRC;
        /// <summary>
        /// There are twelve descriptors, one per public field, with FieldType marking the five
        /// arrays. Every structure is tagged UM_CURRENT_ELEMENT_NAME and every string
        /// UM_TEXT_VALUE.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("Scope", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("DesiredDetails", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("DesiredIconData", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("AppName", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ServerType", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientType", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("Group", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("Credentials", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientName", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
				      new com.obrotro.xml.rt.FieldDescriptor("ClientAddress", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("SessionContext", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
				      new com.obrotro.xml.rt.FieldDescriptor("CRC", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
				    };
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }
        /// <summary>
        /// Built once when the type initializes, after fields, which it depends on; a duplicate
        /// XmlTag would make ToDictionary throw there.
        /// </summary>
        private static readonly Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// No boolean or int fields exist, so these overloads answer false to every name.
        /// </summary>
        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Names are compared in declaration order with ordinal, case-sensitive Equals, and no
        /// match or a null name returns false. A value of the wrong type throws
        /// InvalidCastException before anything is stored.
        /// </summary>
        public bool setField(String fieldName, Object value) {
            if ("Scope".Equals(fieldName)) {
                Scope = (TScope) value;
                return true;
            }
            if ("DesiredDetails".Equals(fieldName)) {
                // Each DesiredDetails string is handed to ExtendArray by ref so the helper can
                // replace the array, and the field stays null until the first call.
                ExtendArray(ref this.DesiredDetails, (String) value);
                return true;
            }
            if ("DesiredIconData".Equals(fieldName)) {
                // DesiredIconData takes TDesiredIconData items the same way, and casting a string
                // or other object here throws rather than mixing types into the list.
                ExtendArray(ref this.DesiredIconData, (TDesiredIconData) value);
                return true;
            }
            if ("AppName".Equals(fieldName)) {
                ExtendArray(ref this.AppName, (String) value);
                return true;
            }
            if ("ServerType".Equals(fieldName)) {
                ExtendArray(ref this.ServerType, (String) value);
                return true;
            }
            if ("ClientType".Equals(fieldName)) {
                ExtendArray(ref this.ClientType, (String) value);
                return true;
            }
            if ("Group".Equals(fieldName)) {
                Group = (TGroup) value;
                return true;
            }
            if ("Credentials".Equals(fieldName)) {
                Credentials = (TCredentials) value;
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
            if ("SessionContext".Equals(fieldName)) {
                SessionContext = (TSessionContext) value;
                return true;
            }
            if ("CRC".Equals(fieldName)) {
                // CRC is stored as given; nothing here computes or checks it.
                CRC = (String) value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every typed getter throws ArgumentException, since all twelve fields are strings,
        /// structures or arrays read through getObjectField.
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
        /// Returns each field as stored, handing out array fields by reference and null for
        /// anything unset. An unknown or null name throws ArgumentException.
        /// </summary>
        public Object getObjectField(String fieldName) {
            if ("Scope".Equals(fieldName)) {
                return Scope;
            }
            if ("DesiredDetails".Equals(fieldName)) {
                return DesiredDetails;
            }
            if ("DesiredIconData".Equals(fieldName)) {
                return DesiredIconData;
            }
            if ("AppName".Equals(fieldName)) {
                return AppName;
            }
            if ("ServerType".Equals(fieldName)) {
                return ServerType;
            }
            if ("ClientType".Equals(fieldName)) {
                return ClientType;
            }
            if ("Group".Equals(fieldName)) {
                return Group;
            }
            if ("Credentials".Equals(fieldName)) {
                return Credentials;
            }
            if ("ClientName".Equals(fieldName)) {
                return ClientName;
            }
            if ("ClientAddress".Equals(fieldName)) {
                return ClientAddress;
            }
            if ("SessionContext".Equals(fieldName)) {
                return SessionContext;
            }
            if ("CRC".Equals(fieldName)) {
                return CRC;
            }
            throw new ArgumentException();
        }

    }
}
