/*
 * Carries five strings and one nested TAppInfo structure for one message, and gives a generic XML
 * layer access to them by name. Every instance shares the static descriptor array and its
 * tag-keyed lookup, and each instance holds only its own six values. Incoming data flows into
 * setField(string, object) and outgoing data is read through getObjectField; both recognise the
 * same six names. AppInfo is the only descriptor marked UM_STRUCT, and it is the only value held
 * as an object rather than a string.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestAppStartFailed : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;
        public TAppInfo AppInfo;
        public string Reason;

        /// <summary>
        /// This array must precede fieldLookup in the source, because static initializers run top
        /// to bottom and the lookup is built from this array as it initializes.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor ("Reason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// The dictionary is keyed by each descriptor's XmlTag; a duplicate tag makes ToDictionary
        /// throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        /// <summary>
        /// All six values start null until setField or direct assignment fills them.
        /// </summary>
        public        TRequestAppStartFailed ()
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
        /// With no bool or int members, these overloads reject every name by returning false.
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
            // Names are compared with ordinal, case-sensitive Equals. An unmatched or null name
            // returns false without touching any value.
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
            else if ("ClientName".Equals(fieldName))
            {
                ClientName = (String) value;
            }
            else if ("AppInfo".Equals(fieldName))
            {
                // The value must be a TAppInfo or null. Any other type throws
                // InvalidCastException, and the instance keeps the reference it is given.
                AppInfo = (TAppInfo) value;
            }
            else if ("Reason".Equals(fieldName))
            {
                Reason = (String) value;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every name throws here, since the message has no bool, int or int-array values.
        /// </summary>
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
            // An unknown or null name throws ArgumentException, whereas setField would only return
            // false.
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
            else if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }
            else if ("AppInfo".Equals(fieldName))
            {
                return AppInfo;
            }
            else if ("Reason".Equals(fieldName))
            {
                return Reason;
            }
            throw new ArgumentException();
        }
    }
}
