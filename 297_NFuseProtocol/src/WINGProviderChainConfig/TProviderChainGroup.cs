/*
 * Gathers the parts of a provider chain group: arrays of TTransformerChain and TSource plus a
 * single TAggregator and a single TGlobalTransformers. Every field is a struct described with
 * UM_CURRENT_ELEMENT_NAME, and setField receives each child already built. Array fields grow by
 * one child per call through ExtendArray, while the single fields keep only the last object
 * passed.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TProviderChainGroup : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Both arrays stay null until their first element is set through setField.
        /// </summary>
        public TTransformerChain[] TransformerChain;

        public TSource[] Source;

        /// <summary>
        /// Unlike the arrays, a second Aggregator or GlobalTransformers passed to setField replaces
        /// the first instead of adding to it.
        /// </summary>
        public TAggregator Aggregator;

        public TGlobalTransformers GlobalTransformers;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("TransformerChain", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),new FieldDescriptor("Source", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),new FieldDescriptor("Aggregator", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),new FieldDescriptor("GlobalTransformers", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("TransformerChain".Equals(fieldName)) { ExtendArray(ref TransformerChain, (TTransformerChain)value); return true; }
            if ("Source".Equals(fieldName)) { ExtendArray(ref Source, (TSource)value); return true; }
            // A value of the wrong class throws InvalidCastException from the cast before anything
            // is stored, leaving the earlier value in place.
            if ("Aggregator".Equals(fieldName)) { Aggregator = (TAggregator)value; return true; }
            if ("GlobalTransformers".Equals(fieldName)) { GlobalTransformers = (TGlobalTransformers)value; return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Returns the live arrays and objects, so a caller who edits them edits this group.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("TransformerChain".Equals(fieldName)) return TransformerChain;
            if ("Source".Equals(fieldName)) return Source;
            if ("Aggregator".Equals(fieldName)) return Aggregator;
            if ("GlobalTransformers".Equals(fieldName)) return GlobalTransformers;
            
            throw new ArgumentException();
        }
    }
}
