/*
 * Represents a request message whose only field, Nil, is a string. Nil is read and written by name
 * through setField(String, Object) and getObjectField, and its descriptor is listed in Fields and
 * FieldLookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TRequestCapabilities : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public String Nil;
        /// <summary>
        /// There is one descriptor, so FieldLookup holds one entry keyed by its XmlTag.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("Nil", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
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

        /// <summary>
        /// Both typed setters return false, because Nil is the only field and it is a string.
        /// </summary>
        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Only the exact name Nil matches. The value is cast to String, so a non-string throws
        /// InvalidCastException, while null just sets Nil to null.
        /// </summary>
        public bool setField(String fieldName, Object value) {
            if ("Nil".Equals(fieldName)) {
                Nil = (String) value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no boolean or int fields, these getters throw ArgumentException for every name.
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
        public Object getObjectField(String fieldName) {
            if ("Nil".Equals(fieldName)) {
                return Nil;
            }
            throw new ArgumentException();
        }

    }
}
