/*
 * Holds a repeated PermissionId list for one XML message. Each setField call with that name hands
 * one string to the inherited ExtendArray, and getObjectField returns whatever array the field
 * holds at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TPermissions : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public String[] PermissionId;
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("PermissionId", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
				    };
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }
        /// <summary>
        /// Keyed by XmlTag, so duplicate tags among the descriptors would make ToDictionary throw
        /// during type initialization.
        /// </summary>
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
        public bool setField(String fieldName, Object value) {
            if ("PermissionId".Equals(fieldName)) {
                // The field goes by ref because ExtendArray may replace the array instance, and
                // PermissionId stays null until the first call.
                ExtendArray(ref this.PermissionId, (String) value);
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
            if ("PermissionId".Equals(fieldName)) {
                // Returns the array held in the field, not a copy, so writes through the result
                // change this message.
                return PermissionId;
            }
            throw new ArgumentException();
        }

    }
}
