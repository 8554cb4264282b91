/*
 * Holds only a list of TransformerChainRef strings, gathered one per setField call and read back
 * as a whole array through getObjectField.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace WINGProviderChainConfig
{
    public sealed class TGlobalTransformers : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Stays null until the first TransformerChainRef is set; each later set passes one more
        /// string to ExtendArray.
        /// </summary>
        public String[] TransformerChainRef;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("TransformerChainRef", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary>
        /// Both value-type overloads reject every name with false, so booleans or integers can't
        /// land in this message.
        /// </summary>
        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            if ("TransformerChainRef".Equals(fieldName)) { ExtendArray(ref TransformerChainRef, (String)value); return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        /// <summary>
        /// Any tag other than TransformerChainRef throws ArgumentException.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            if ("TransformerChainRef".Equals(fieldName)) return TransformerChainRef;
            
            throw new ArgumentException();
        }
    }
}
