/*
 * Describes one transformer: a factory attribute and a repeated list of TParameter children.
 * setField overwrites factory on each call and adds each TParameter to the Parameter array through
 * ExtendArray. getObjectField returns the string or the array as stored. TTransformerChain gathers
 * these objects in its Transformer array.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TTransformer : BaseXmlMessage, XmlMessage
    {
        public String factory;

        /// <summary>
        /// Null until the first Parameter is set; readers must treat a transformer without
        /// parameters as having a null array.
        /// </summary>
        public TParameter[] Parameter;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("factory", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("Parameter", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// Always false, because neither field is a boolean or an integer.
        /// </summary>
        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("factory".Equals(fieldName)) { factory = (String)value; return true; }
            if ("Parameter".Equals(fieldName)) { ExtendArray(ref Parameter, (TParameter)value); return true; }
            return false;
        }

        /// <summary>
        /// Every typed getter other than getObjectField throws ArgumentException for any name.
        /// </summary>
        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        public Object getObjectField(String fieldName)
        {
            if ("factory".Equals(fieldName)) return factory;
            if ("Parameter".Equals(fieldName)) return Parameter;
            
            throw new ArgumentException();
        }
    }
}
