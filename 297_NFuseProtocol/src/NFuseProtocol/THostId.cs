/*
 * Holds a host identifier made of a type attribute and the element's own value, both kept as
 * strings and reached by name through the XmlMessage members. The descriptors and their XmlTag
 * lookup are static and shared. setField(object) assigns either field and overwrites any earlier
 * value, and getObjectField returns it. Any other name gets false from the setters and an
 * ArgumentException from the getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class THostId : BaseXmlMessage, XmlMessage {
        public string type;
        public string HostId;
        /// <summary>
        /// Both fields are UM_STRING, so they differ only in XmlType: type is UM_ATTRIBUTE and
        /// HostId is UM_CURRENT_ELEMENT_VALUE.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("HostId", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
            };
        public FieldDescriptor[] Fields { get { return fields; } }
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        /// <summary>
        /// Neither field is boolean or int, so these overloads return false for every name.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            return false;
        }
        public bool setField(string fieldName, int value) {
            return false;
        }
        /// <summary>
        /// The cast throws for a non-string value. For example, setField("HostId", "abc") stores
        /// "abc" and returns true, while setField("hostid", "abc") returns false because the
        /// comparison is case-sensitive.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("type".Equals(fieldName)) {
                type = (string)value;
                return true;
            } else {
                if ("HostId".Equals(fieldName)) {
                    HostId = (string)value;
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
        public object getObjectField(string fieldName) {
            if ("type".Equals(fieldName)) {
                return type;
            } else {
                if ("HostId".Equals(fieldName)) {
                    return HostId;
                } else {
                    throw new ArgumentException();
                }
            }
        }
    }
}
