/*
 * Carries a server address string plus its addresstype, both written and read by tag name through
 * setField and getObjectField. The descriptor table marks addresstype as UM_ATTRIBUTE and
 * ServerAddress as UM_CURRENT_ELEMENT_VALUE, not the UM_TEXT_VALUE used by the response messages.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace RadeProtocol
{
    public sealed class TServerAddress : BaseXmlMessage, XmlMessage
    {
        public String addresstype;

        public String ServerAddress;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("ServerAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// The bool and int overloads store nothing and always return false, since both fields are
        /// strings; only the Object overload stores values.
        /// </summary>
        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("addresstype".Equals(fieldName)) { addresstype = (String)value; return true; }
            if ("ServerAddress".Equals(fieldName)) { ServerAddress = (String)value; return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Unknown names, including a tag with different casing, throw ArgumentException instead of
        /// returning null. A null result therefore means a known field was never set.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("addresstype".Equals(fieldName)) return addresstype;
            if ("ServerAddress".Equals(fieldName)) return ServerAddress;
            
            throw new ArgumentException();
        }
    }
}
