/*
 * Describes a transformer chain: an id attribute and an array of TTransformer objects, added one
 * per setField call. The id is a plain UM_STRING attribute, while Transformer is a UM_ARRAY_STRUCT
 * whose elements arrive already built.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TTransformerChain : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Overwritten on each set, so a second id for the same chain replaces the first.
        /// </summary>
        public String id;

        public TTransformer[] Transformer;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("id", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),new FieldDescriptor("Transformer", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("id".Equals(fieldName)) { id = (String)value; return true; }
            // A null value passes the cast and is handed to ExtendArray as an element.
            if ("Transformer".Equals(fieldName)) { ExtendArray(ref Transformer, (TTransformer)value); return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Unknown tags throw ArgumentException here, unlike setField, which signals them with
        /// false.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("id".Equals(fieldName)) return id;
            if ("Transformer".Equals(fieldName)) return Transformer;
            
            throw new ArgumentException();
        }
    }
}
