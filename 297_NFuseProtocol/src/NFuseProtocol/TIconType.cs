/*
 * Describes one icon variant by three string attributes: size, bpp and format. The static
 * descriptor table and XmlTag lookup are shared by all instances. setField(object) and
 * getObjectField are the only accessors that accept these names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TIconType : BaseXmlMessage, XmlMessage {
        public string size;
        public string bpp;
        public string format;
        /// <summary>
        /// size and bpp are UM_STRING here, not UM_INT as in TIconData. So setField(string, int)
        /// rejects them, and getIntField throws for them.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("size", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("bpp", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("format", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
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
        /// Each branch casts to string and overwrites any earlier value. A non-string value throws
        /// InvalidCastException, and an unmatched name returns false.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("size".Equals(fieldName)) {
                size = (string)value;
                return true;
            } else {
                if ("bpp".Equals(fieldName)) {
                    bpp = (string)value;
                    return true;
                } else {
                    if ("format".Equals(fieldName)) {
                        format = (string)value;
                        return true;
                    } else {
                        return false;
                    }
                }
            }
        }
        public bool getBooleanField(string fieldName) {
            throw new ArgumentException();
        }
        /// <summary>
        /// Throws even for "size" and "bpp", because they are held as strings; callers must read
        /// them through getObjectField and parse them themselves.
        /// </summary>
        public int getIntField(string fieldName) {
            throw new ArgumentException();
        }
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        /// <summary>
        /// Returns null for an attribute never set, and throws for any other name.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("size".Equals(fieldName)) {
                return size;
            } else {
                if ("bpp".Equals(fieldName)) {
                    return bpp;
                } else {
                    if ("format".Equals(fieldName)) {
                        return format;
                    } else {
                        throw new ArgumentException();
                    }
                }
            }
        }
    }
}
