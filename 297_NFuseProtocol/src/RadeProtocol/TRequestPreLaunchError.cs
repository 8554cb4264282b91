/*
 * Holds three strings and one nested TAppInfo for one message, and maps them by name for a generic
 * XML layer. Every instance shares the static descriptors and their tag-keyed lookup, and each
 * instance keeps its own four values. Input arrives through setField(string, object) and output is
 * read through getObjectField; both accept the same four names. This message has no SessionId or
 * ClientId values.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestPreLaunchError : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string ClientName;
        public TAppInfo AppInfo;
        public string Reason;

        /// <summary>
        /// This array must be declared before fieldLookup, because the lookup is built from it
        /// during static initialization, which runs top to bottom.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor ("Reason", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// A repeated XmlTag makes ToDictionary throw, so the class would fail to load.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        public        TRequestPreLaunchError ()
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
        /// No bool or int values exist, so both overloads return false for any name.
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
            // The name match is case-sensitive. A null or unknown name returns false with nothing
            // changed, and a mismatched value type throws InvalidCastException.
            if ("Routing".Equals(fieldName))
            {
                Routing = (String) value;
            }
            else if ("ClientName".Equals(fieldName))
            {
                ClientName = (String) value;
            }
            else if ("AppInfo".Equals(fieldName))
            {
                // Accepts only a TAppInfo or null and stores the reference it receives.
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
            // A null or unknown name throws ArgumentException here, where setField would return
            // false.
            if ("Routing".Equals(fieldName))
            {
                return Routing;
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
