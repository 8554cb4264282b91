/*
 * Holds one file-type record in seven public fields and exposes them by string name through the
 * XmlMessage members. A static descriptor table gives each field a FieldType and an XmlType. A
 * dictionary keyed by each descriptor's XmlTag is built from that table once, and every instance
 * shares it through FieldLookup. Values come in through setField, and the overload is chosen by
 * the value's type. Only the object overload accepts names here, and FileExtension and MimeType
 * take one string per call. getObjectField reads the fields back by the same names, while the
 * boolean and int getters throw for any name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TFileType : BaseXmlMessage, XmlMessage {
        public string name;
        public string isdefault;
        public string overwrite;
        public string Description;
        public string[] FileExtension;
        public string[] MimeType;
        public string Parameters;
        /// <summary>
        /// Built once for the type and shared by all instances. Fields hands out this same array,
        /// so changing an element changes it for every TFileType. The first string of each
        /// descriptor matches the literal that setField and getObjectField compare, so renaming a
        /// field means changing all three places.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("isdefault", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("overwrite", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
            ,
new FieldDescriptor("Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("FileExtension", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("MimeType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)
            ,
new FieldDescriptor("Parameters", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
            };
        public FieldDescriptor[] Fields { get { return fields; } }
        /// <summary>
        /// Static initialisers run in textual order, so this must stay below fields; moved above
        /// it, ToDictionary would receive null. A repeated XmlTag makes ToDictionary throw, and
        /// that surfaces as a TypeInitializationException the first time the type is used.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        /// <summary>
        /// No field here is boolean or int, so both typed overloads reject every name by returning
        /// false rather than throwing.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            return false;
        }
        public bool setField(string fieldName, int value) {
            return false;
        }
        /// <summary>
        /// Names are compared with ordinal, case-sensitive string Equals, so a null or differently
        /// cased name matches nothing and the method returns false. Each cast throws
        /// InvalidCastException for a non-string value, while null is stored as is.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("name".Equals(fieldName)) {
                name = (string)value;
                return true;
            } else {
                if ("isdefault".Equals(fieldName)) {
                    isdefault = (string)value;
                    return true;
                } else {
                    if ("overwrite".Equals(fieldName)) {
                        overwrite = (string)value;
                        return true;
                    } else {
                        if ("Description".Equals(fieldName)) {
                            Description = (string)value;
                            return true;
                        } else {
                            // The two list fields take one string per call. The field goes by ref
                            // to the inherited ExtendArray together with that value, so that
                            // method can replace the whole array. The scalar branches simply
                            // assign and keep only the last value given.
                            if ("FileExtension".Equals(fieldName)) {
                                ExtendArray<string>(ref FileExtension, (string)value);
                                return true;
                            } else {
                                if ("MimeType".Equals(fieldName)) {
                                    ExtendArray<string>(ref MimeType, (string)value);
                                    return true;
                                } else {
                                    if ("Parameters".Equals(fieldName)) {
                                        Parameters = (string)value;
                                        return true;
                                    } else {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// These getters throw ArgumentException for every name, valid or not, because the record
        /// holds no boolean or int field.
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
        /// Returns the stored reference, so FileExtension and MimeType come back as the live
        /// arrays, or null if never set, and edits to them show in this object.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("name".Equals(fieldName)) {
                return name;
            } else {
                if ("isdefault".Equals(fieldName)) {
                    return isdefault;
                } else {
                    if ("overwrite".Equals(fieldName)) {
                        return overwrite;
                    } else {
                        if ("Description".Equals(fieldName)) {
                            return Description;
                        } else {
                            if ("FileExtension".Equals(fieldName)) {
                                return FileExtension;
                            } else {
                                if ("MimeType".Equals(fieldName)) {
                                    return MimeType;
                                } else {
                                    if ("Parameters".Equals(fieldName)) {
                                        return Parameters;
                                    } else {
                                        // An unknown or null name throws here, whereas setField
                                        // reports the same name by returning false.
                                        throw new ArgumentException();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
