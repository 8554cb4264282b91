/*
 * Carries three string values for one message and exposes them by name so a generic XML layer can
 * fill and read it. The descriptor array and its lookup are static and shared by every instance,
 * and instance state is only the three strings. setField(string, object) accepts the three names
 * for input, and getObjectField returns the same three for output.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestNewHost : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string SessionId;
        public string ClientId;

        /// <summary>
        /// fieldLookup is initialized from this array, and static initializers run in source order,
        /// so this declaration must stay first.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// Each descriptor needs a distinct XmlTag, or ToDictionary throws while the type
        /// initializes.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        public        TRequestNewHost ()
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
        /// Every value is a string, so both typed overloads return false for all names.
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
            // Names are compared case-sensitively. A null or unknown name returns false and leaves
            // the instance as it was, and a non-string value throws InvalidCastException.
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
            // Any name other than the three, including null, throws ArgumentException.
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
