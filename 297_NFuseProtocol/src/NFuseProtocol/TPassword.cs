/*
 * Holds the encoding and Password values of one XML message and exposes them by name. Generic code
 * can look up a field's descriptor in Fields or FieldLookup, then move its value through
 * setField(String, Object) and getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TPassword : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public String encoding;
        public String Password;
        /// <summary>
        /// Must stay above fieldLookup because static initializers run in text order, and
        /// ToDictionary on a still-null array would fail type initialization.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("encoding", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
				      new com.obrotro.xml.rt.FieldDescriptor("Password", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_VALUE)
				    };
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }
        private static readonly Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<String, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Names match by case-sensitive ordinal comparison, and any other name, null included,
        /// returns false. A non-string value throws InvalidCastException, while null is stored as
        /// null.
        /// </summary>
        public bool setField(String fieldName, Object value) {
            if ("encoding".Equals(fieldName)) {
                encoding = (String) value;
                return true;
            }
            if ("Password".Equals(fieldName)) {
                Password = (String) value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// No boolean or int fields exist here, so the typed getters throw for every name.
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
        /// Unknown names throw ArgumentException, unlike setField, which reports them by returning
        /// false.
        /// </summary>
        public Object getObjectField(String fieldName) {
            if ("encoding".Equals(fieldName)) {
                return encoding;
            }
            if ("Password".Equals(fieldName)) {
                return Password;
            }
            throw new ArgumentException();
        }

    }
}
