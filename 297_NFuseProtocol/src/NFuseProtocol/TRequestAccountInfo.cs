/*
 * Holds a repeated ID element whose items are typed TID and described as UM_ARRAY_STRUCT. A reader
 * adds them one setField call at a time, and getObjectField hands back the array held so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol {
    public sealed class TRequestAccountInfo : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public TID[] ID;
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = {
				      new com.obrotro.xml.rt.FieldDescriptor("ID", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME)
				    };
        /// <summary>
        /// Returns the one static descriptor array shared by every instance, so a change to its
        /// elements affects all TRequestAccountInfo objects.
        /// </summary>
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
        /// With no boolean or int fields, these overloads return false for every name, whereas the
        /// typed getters below throw.
        /// </summary>
        public bool setField(String fieldName, bool value) {
            return false;
        }
        public bool setField(String fieldName, int value) {
            return false;
        }
        public bool setField(String fieldName, Object value) {
            if ("ID".Equals(fieldName)) {
                // A value that is not a TID throws InvalidCastException here, before ExtendArray
                // runs, so the array is left unchanged.
                ExtendArray(ref this.ID, (TID) value);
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
            if ("ID".Equals(fieldName)) {
                return ID;
            }
            throw new ArgumentException();
        }

    }
}
