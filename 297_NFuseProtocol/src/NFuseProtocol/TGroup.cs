/*
 * Holds a group record: a list of group-name strings plus one nested TDomain, reached by name
 * through the XmlMessage members. The descriptor table and its XmlTag dictionary are static and
 * shared by every instance. setField(object) fills the two fields, passing GroupName one string at
 * a time to ExtendArray, and getObjectField returns them. The boolean and int accessors accept no
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TGroup : BaseXmlMessage, XmlMessage {
        public string[] GroupName;
        public TDomain Domain;
        /// <summary>
        /// Domain is described as UM_STRUCT, so its value arrives as a whole TDomain object rather
        /// than as a string.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("GroupName", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
        public bool setField(string fieldName, object value) {
            if ("GroupName".Equals(fieldName)) {
                // GroupName goes by ref, so the inherited ExtendArray can replace the array with
                // one that takes in this single string.
                ExtendArray<string>(ref GroupName, (string)value);
                return true;
            } else {
                if ("Domain".Equals(fieldName)) {
                    // The cast throws InvalidCastException for any value that is not a TDomain;
                    // null clears the field.
                    Domain = (TDomain)value;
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
            if ("GroupName".Equals(fieldName)) {
                return GroupName;
            } else {
                if ("Domain".Equals(fieldName)) {
                    return Domain;
                } else {
                    throw new ArgumentException();
                }
            }
        }
    }
}
