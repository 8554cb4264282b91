/*
 * Holds an error report as two strings: a type attribute and the element value in MPSError. They
 * are described by the shared static descriptors and lookup. setField(object) and getObjectField
 * are the only accessors that act on them; the rest return false or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TMPSError : BaseXmlMessage, XmlMessage {
        public string type;
        public string MPSError;
        /// <summary>
        /// type is UM_ATTRIBUTE and MPSError is UM_CURRENT_ELEMENT_VALUE; both are UM_STRING.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("MPSError", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
        /// A later call for the same name overwrites the earlier value. A non-string value throws
        /// InvalidCastException, and an unmatched name returns false.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("type".Equals(fieldName)) {
                type = (string)value;
                return true;
            } else {
                if ("MPSError".Equals(fieldName)) {
                    MPSError = (string)value;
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
        /// Names are matched case-sensitively; "mpserror" throws ArgumentException rather than
        /// returning the field.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("type".Equals(fieldName)) {
                return type;
            } else {
                if ("MPSError".Equals(fieldName)) {
                    return MPSError;
                } else {
                    throw new ArgumentException();
                }
            }
        }
    }
}
