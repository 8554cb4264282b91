/*
 * Holds one icon image: two int attributes, size and bpp, a string format attribute and the
 * element value in IconData. Unlike most records of this shape, the two ints go through
 * setField(string, int) and getIntField, while the strings use the object overloads. Descriptors
 * and their XmlTag lookup are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TIconData : BaseXmlMessage, XmlMessage {
        public int size;
        public int bpp;
        public string format;
        public string IconData;
        /// <summary>
        /// size and bpp are UM_INT, so callers must use the int setter and getter for them; the
        /// object overloads return false for these names or throw.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("size", FieldType.UM_INT, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("bpp", FieldType.UM_INT, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("format", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("IconData", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
            };
        public FieldDescriptor[] Fields { get { return fields; } }
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        public bool setField(string fieldName, bool value) {
            return false;
        }
        /// <summary>
        /// Only this overload knows size and bpp. For example, setField("size", 32) stores 32 and
        /// returns true, but setField("format", 32) returns false.
        /// </summary>
        public bool setField(string fieldName, int value) {
            if ("size".Equals(fieldName)) {
                size = value;
                return true;
            } else {
                if ("bpp".Equals(fieldName)) {
                    bpp = value;
                    return true;
                } else {
                    return false;
                }
            }
        }
        public bool setField(string fieldName, object value) {
            if ("format".Equals(fieldName)) {
                format = (string)value;
                return true;
            } else {
                if ("IconData".Equals(fieldName)) {
                    IconData = (string)value;
                    return true;
                } else {
                    return false;
                }
            }
        }
        public bool getBooleanField(string fieldName) {
            throw new ArgumentException();
        }
        /// <summary>
        /// Yields 0 for size or bpp until a setter runs, because int fields default to zero. Other
        /// names throw ArgumentException.
        /// </summary>
        public int getIntField(string fieldName) {
            if ("size".Equals(fieldName)) {
                return size;
            } else {
                if ("bpp".Equals(fieldName)) {
                    return bpp;
                } else {
                    throw new ArgumentException();
                }
            }
        }
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        /// <summary>
        /// Only format and IconData are accepted here; asking for size or bpp throws rather than
        /// boxing the int.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("format".Equals(fieldName)) {
                return format;
            } else {
                if ("IconData".Equals(fieldName)) {
                    return IconData;
                } else {
                    throw new ArgumentException();
                }
            }
        }
    }
}
