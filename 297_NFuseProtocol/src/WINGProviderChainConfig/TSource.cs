/*
 * Describes one source entry: sourceType and factory attributes, a repeated list of TParameter
 * children and a repeated list of TransformerChainRef strings. It carries the same factory,
 * Parameter and TransformerChainRef fields as TAggregator, plus the extra sourceType attribute,
 * and handles them the same way. Each set overwrites an attribute, while the repeated fields are
 * extended one element at a time.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TSource : BaseXmlMessage, XmlMessage
    {
        public String sourceType;

        public String factory;

        public TParameter[] Parameter;

        public String[] TransformerChainRef;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        /// <summary>
        /// The order here is the order exposed through Fields. fieldLookup keys the same
        /// descriptors by XmlTag, and a duplicated tag would make ToDictionary throw during type
        /// initialization.
        /// </summary>
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("sourceType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("sourceType".Equals(fieldName)) { sourceType = (String)value; return true; }
            if ("factory".Equals(fieldName)) { factory = (String)value; return true; }
            // The cast runs before ExtendArray, so a non-TParameter value throws without touching
            // the array.
            if ("Parameter".Equals(fieldName)) { ExtendArray(ref Parameter, (TParameter)value); return true; }
            if ("TransformerChainRef".Equals(fieldName)) { ExtendArray(ref TransformerChainRef, (String)value); return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        public Object getObjectField(String fieldName)
        {
            if ("sourceType".Equals(fieldName)) return sourceType;
            if ("factory".Equals(fieldName)) return factory;
            if ("Parameter".Equals(fieldName)) return Parameter;
            if ("TransformerChainRef".Equals(fieldName)) return TransformerChainRef;
            
            throw new ArgumentException();
        }
    }
}
