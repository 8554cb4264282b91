/*
 * Holds a named value: three string attributes, name, type and section, and the element value in
 * NamedValue. The static descriptor table and lookup are shared by all instances. setField(object)
 * stores any of the four and getObjectField returns it, while the int and boolean accessors reject
 * every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TNamedValue : BaseXmlMessage, XmlMessage {
        public string name;
        public string type;
        public string section;
        public string NamedValue;
        /// <summary>
        /// The first three descriptors are UM_ATTRIBUTE and NamedValue is UM_CURRENT_ELEMENT_VALUE.
        /// All four are UM_STRING, so only the object overloads handle them.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("section", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("NamedValue", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
            };
        public FieldDescriptor[] Fields { get { return fields; } }
        /// <summary>
        /// Must follow fields, because static initialisers run in order. A repeated XmlTag would
        /// make ToDictionary throw during type initialisation.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        public bool setField(string fieldName, bool value) {
            return false;
        }
        public bool setField(string fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Each branch casts to string, so a non-string value throws InvalidCastException, and a
        /// later call for the same name overwrites the earlier value. For example,
        /// setField("section", "a") followed by setField("section", "b") leaves "b".
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("name".Equals(fieldName)) {
                name = (string)value;
                return true;
            } else {
                if ("type".Equals(fieldName)) {
                    type = (string)value;
                    return true;
                } else {
                    if ("section".Equals(fieldName)) {
                        section = (string)value;
                        return true;
                    } else {
                        if ("NamedValue".Equals(fieldName)) {
                            NamedValue = (string)value;
                            return true;
                        } else {
                            return false;
                        }
                    }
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
        /// Returns null for a field never set; an unknown or null name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("name".Equals(fieldName)) {
                return name;
            } else {
                if ("type".Equals(fieldName)) {
                    return type;
                } else {
                    if ("section".Equals(fieldName)) {
                        return section;
                    } else {
                        if ("NamedValue".Equals(fieldName)) {
                            return NamedValue;
                        } else {
                            throw new ArgumentException();
                        }
                    }
                }
            }
        }
    }
}
