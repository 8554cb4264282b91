/*
 * Represents one named parameter: a name attribute and a string value, both set and read by tag
 * through the same string comparisons. Its descriptors mark name as UM_ATTRIBUTE and Parameter as
 * UM_CURRENT_ELEMENT_VALUE. TAggregator, TSource and TTransformer each collect these objects into
 * their Parameter arrays.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TParameter : BaseXmlMessage, XmlMessage
    {
        public String name;

        /// <summary>
        /// Shares its name with the Parameter fields of the classes that hold TParameter arrays,
        /// but here it is a single string.
        /// </summary>
        public String Parameter;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("Parameter", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            // Matching is case-sensitive, so "Name" returns false and leaves both fields
            // untouched.
            if ("name".Equals(fieldName)) { name = (String)value; return true; }
            if ("Parameter".Equals(fieldName)) { Parameter = (String)value; return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        public Object getObjectField(String fieldName)
        {
            if ("name".Equals(fieldName)) return name;
            if ("Parameter".Equals(fieldName)) return Parameter;
            
            throw new ArgumentException();
        }
    }
}
