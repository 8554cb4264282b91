/*
 * Holds an identifier as two strings: a type attribute and the element value stored in ID. The
 * shared static descriptors and lookup describe them, and setField(object) and getObjectField
 * write and read them by name. Every other accessor either returns false or throws
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TID : BaseXmlMessage, XmlMessage {
        public string type;
        public string ID;
        /// <summary>
        /// Both entries are UM_STRING; ID is marked UM_CURRENT_ELEMENT_VALUE and type UM_ATTRIBUTE,
        /// so only the object overloads handle them.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("ID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
            };
        public FieldDescriptor[] Fields { get { return fields; } }
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        public bool setField(string fieldName, bool value) {
            return false;
        }
        public bool setField(string fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Ordinal, case-sensitive matching means "id" or "Id" falls through to false. A non-string
        /// value makes the cast throw InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("type".Equals(fieldName)) {
                type = (string)value;
                return true;
            } else {
                if ("ID".Equals(fieldName)) {
                    ID = (string)value;
                    return true;
                } else {
                    return false;
                }
            }
        }
        public bool getBooleanField(string fieldName) {
            throw new ArgumentException();
        }
        public int getIntField(string fieldName) {
            throw new ArgumentException();
        }
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        /// <summary>
        /// Returns null for a field never set; any name other than "type" or "ID" throws.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("type".Equals(fieldName)) {
                return type;
            } else {
                if ("ID".Equals(fieldName)) {
                    return ID;
                } else {
                    throw new ArgumentException();
                }
            }
        }
    }
}
