/*
 * Pairs a user name with a nested TDomain object and exposes both by tag name to the XML runtime.
 * UserName is a UM_STRING text value. Domain is described as UM_STRUCT with
 * UM_CURRENT_ELEMENT_NAME, and setField takes it as a finished TDomain object rather than a
 * string.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace RadeProtocol
{
    public sealed class TUserId : BaseXmlMessage, XmlMessage
    {
        public String UserName;

        public TDomain Domain;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("UserName".Equals(fieldName)) { UserName = (String)value; return true; }
            // Any non-null value that is not a TDomain throws InvalidCastException; null clears
            // the field.
            if ("Domain".Equals(fieldName)) { Domain = (TDomain)value; return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Returns the stored TDomain reference itself, so changes made through the result alter
        /// this message.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("UserName".Equals(fieldName)) return UserName;
            if ("Domain".Equals(fieldName)) return Domain;
            
            throw new ArgumentException();
        }
    }
}
