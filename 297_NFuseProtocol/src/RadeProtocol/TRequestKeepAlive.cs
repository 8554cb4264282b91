/*
 * Carries three string values for one message and maps them to and from a generic XML layer by
 * name. The descriptor array and its tag-keyed lookup are static and shared, and each instance
 * holds only its three strings. Deserialized values enter through setField(string, object), and
 * serialization reads them through getObjectField, which accepts the same three names.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestKeepAlive : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string SessionId;
        public string ClientId;

        /// <summary>
        /// Keep this declaration above fieldLookup: static initializers run in order, and the
        /// lookup is built from this array.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// ToDictionary throws if two descriptors share an XmlTag, which would stop the type from
        /// initializing.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        public        TRequestKeepAlive ()
        {
        }

        public FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        public Dictionary<string, FieldDescriptor>FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// All three values are strings, so these overloads return false for every name.
        /// </summary>
        public bool setField( String fieldName, bool value )
        {
            return false;
        }

        public bool setField( String fieldName, int value )
        {
            return false;
        }

        public bool setField( String fieldName, object value )
        {
            // A case-sensitive name match selects the value. A null or unknown name returns false
            // and leaves the instance unchanged, and a non-string value throws
            // InvalidCastException.
            if ("Routing".Equals(fieldName))
            {
                Routing = (String) value;
            }
            else if ("SessionId".Equals(fieldName))
            {
                SessionId = (String) value;
            }
            else if ("ClientId".Equals(fieldName))
            {
                ClientId = (String) value;
            }
            else
            {
                return false;
            }
            return true;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        public object getObjectField(string fieldName)
        {
            // A name outside the three throws ArgumentException rather than returning a default.
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }
            else if ("SessionId".Equals(fieldName))
            {
                return SessionId;
            }
            else if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }
            throw new ArgumentException();
        }
    }
}
