/*
 * Carries four string values for one message and lets a generic XML layer read and write them by
 * name instead of by member access. The descriptor array and the lookup built from it are static,
 * so every instance shares them, while each instance holds only its own four values. A reader
 * fills a new instance through setField(string, object), and a writer reads it back through
 * getObjectField; both accept the same four names.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestAppClosed : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string AppId;

        /// <summary>
        /// Static initializers run in text order, so this array must stay above fieldLookup; if it
        /// were placed below, it would still be null when ToDictionary reads it, and loading the
        /// type would fail.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("AppId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// ToDictionary throws on a repeated XmlTag, so each descriptor must carry a distinct tag
        /// or the type cannot initialize.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        public        TRequestAppClosed ()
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
        /// No value here is a bool or an int, so both typed overloads return false for any name.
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
            // The match is case-sensitive. A null or unknown name returns false and changes
            // nothing. A null value is stored as null, and a non-string value throws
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
            else if ("AppId".Equals(fieldName))
            {
                AppId = (String) value;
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
            // Unlike setField, an unknown or null name here throws instead of returning false.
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
            else if ("AppId".Equals(fieldName))
            {
                return AppId;
            }
            throw new ArgumentException();
        }
    }
}
