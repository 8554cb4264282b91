/*
 * Holds the two text values of a reset-session response, ErrorId and ErrorCode, and exposes them
 * to the XML runtime by tag name. The static descriptor table gives the runtime each field's tag,
 * value kind and XML placement. setField and getObjectField map those same tag strings onto the
 * public fields.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace RadeProtocol
{
    public sealed class TResponseResetSession : BaseXmlMessage, XmlMessage
    {
        public String ErrorId;

        public String ErrorCode;



        public FieldDescriptor[] Fields { get { return fields; } }

        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }
        /// <summary>
        /// Static initializers run in textual order, so this array must stay above fieldLookup,
        /// which reads it. ToDictionary would throw during type initialization if two descriptors
        /// shared a tag.
        /// </summary>
        static readonly FieldDescriptor[] fields = new FieldDescriptor[]{new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),new FieldDescriptor("ErrorCode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};
        static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool setField(String fieldName, bool value) { return false; }

        public bool setField(String fieldName, int value) { return false; }

        public bool setField(String fieldName, Object value)
        {
            // Names match case-sensitively. A non-string value fails the cast with
            // InvalidCastException, while null is stored as is.
            if ("ErrorId".Equals(fieldName)) { ErrorId = (String)value; return true; }
            if ("ErrorCode".Equals(fieldName)) { ErrorCode = (String)value; return true; }
            return false;
        }

        public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

        public int getIntField(String fieldName) { throw new ArgumentException(); }

        public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

        public Object getObjectField(String fieldName)
        {
            if ("ErrorId".Equals(fieldName)) return ErrorId;
            if ("ErrorCode".Equals(fieldName)) return ErrorCode;
            
            throw new ArgumentException();
        }
    }
}
