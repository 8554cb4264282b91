/*
 * Holds a name record of five independent fields: four strings and one nested TSessionName. The
 * static descriptor table and its XmlTag dictionary are shared by all instances. setField(object)
 * assigns one field per call, getObjectField reads it back by the same name, and the boolean and
 * int accessors accept no name. Any combination of the five may be set; setting one does not clear
 * the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TName : BaseXmlMessage, XmlMessage {
        public string UnspecifiedName;
        public string ServerName;
        public string ServerFarmName;
        public string AppName;
        public TSessionName SessionName;
        /// <summary>
        /// The four string fields are UM_TEXT_VALUE and SessionName is UM_STRUCT, so SessionName
        /// arrives as a whole object rather than as text.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("UnspecifiedName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("ServerName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("ServerFarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("AppName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("SessionName", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
            };
        /// <summary>
        /// Returns the shared static array itself, so changing it affects every TName.
        /// </summary>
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
        /// Each name is tested in turn with ordinal, case-sensitive Equals, and a match assigns
        /// only that field. For example, setField("AppName", "x") sets AppName, leaves ServerName
        /// unchanged and returns true, while an unknown name returns false.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("UnspecifiedName".Equals(fieldName)) {
                UnspecifiedName = (string)value;
                return true;
            } else {
                if ("ServerName".Equals(fieldName)) {
                    ServerName = (string)value;
                    return true;
                } else {
                    if ("ServerFarmName".Equals(fieldName)) {
                        ServerFarmName = (string)value;
                        return true;
                    } else {
                        if ("AppName".Equals(fieldName)) {
                            AppName = (string)value;
                            return true;
                        } else {
                            if ("SessionName".Equals(fieldName)) {
                                // The cast throws InvalidCastException for any value that is not a
                                // TSessionName; null clears the field.
                                SessionName = (TSessionName)value;
                                return true;
                            } else {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// All three typed getters throw ArgumentException for any name, since no field here is
        /// boolean, int or int array.
        /// </summary>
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
        /// Returns null for a field never set. SessionName comes back as the same object reference
        /// that was stored, and an unmatched name throws.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("UnspecifiedName".Equals(fieldName)) {
                return UnspecifiedName;
            } else {
                if ("ServerName".Equals(fieldName)) {
                    return ServerName;
                } else {
                    if ("ServerFarmName".Equals(fieldName)) {
                        return ServerFarmName;
                    } else {
                        if ("AppName".Equals(fieldName)) {
                            return AppName;
                        } else {
                            if ("SessionName".Equals(fieldName)) {
                                return SessionName;
                            } else {
                                throw new ArgumentException();
                            }
                        }
                    }
                }
            }
        }
    }
}
