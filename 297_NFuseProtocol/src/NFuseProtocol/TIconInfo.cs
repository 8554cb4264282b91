/*
 * Holds a list of TIconType entries, the only field of this record, reached by name through the
 * XmlMessage members. setField(object) takes one TIconType per call and passes the array to
 * ExtendArray. getObjectField hands back the array, and the typed accessors reject every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
    public sealed class TIconInfo : BaseXmlMessage, XmlMessage {
        public TIconType[] IconType;
        /// <summary>
        /// IconType is UM_ARRAY_STRUCT, so each incoming value is a single TIconType object, not a
        /// string.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
new FieldDescriptor("IconType", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
            if ("IconType".Equals(fieldName)) {
                // The cast throws for anything other than a TIconType. The array goes by ref, so
                // ExtendArray can replace it.
                ExtendArray<TIconType>(ref IconType, (TIconType)value);
                return true;
            } else {
                return false;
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
            if ("IconType".Equals(fieldName)) {
                // Returns the live array, or null if nothing was set.
                return IconType;
            } else {
                throw new ArgumentException();
            }
        }
    }
}
