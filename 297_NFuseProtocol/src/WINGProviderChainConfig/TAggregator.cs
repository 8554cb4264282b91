/*
 * Describes one aggregator entry of the provider chain configuration: a factory attribute,
 * repeated TParameter children and repeated TransformerChainRef strings. The two repeated fields
 * start null and grow by one element per setField call through ExtendArray, while each call
 * overwrites factory. getObjectField hands back the arrays themselves. The static descriptor table
 * marks the repeated fields as UM_ARRAY_STRUCT and UM_ARRAY_STRING.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TAggregator : BaseXmlMessage, XmlMessage
    {
        public String factory;

        public TParameter[] Parameter;

        public String[] TransformerChainRef;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("factory".Equals(fieldName)) { factory = (String)value; return true; }
            // Each call supplies one element, not a whole array. The field is passed by ref so
            // ExtendArray can replace the array held here.
            if ("Parameter".Equals(fieldName)) { ExtendArray(ref Parameter, (TParameter)value); return true; }
            if ("TransformerChainRef".Equals(fieldName)) { ExtendArray(ref TransformerChainRef, (String)value); return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Parameter and TransformerChainRef come back null, not as empty arrays, when no element
        /// was ever set.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("factory".Equals(fieldName)) return factory;
            if ("Parameter".Equals(fieldName)) return Parameter;
            if ("TransformerChainRef".Equals(fieldName)) return TransformerChainRef;
            
            throw new ArgumentException();
        }
    }
}
