/*
 * Holds four strings and one nested TAppInfo for a single message, and exposes them by name to a
 * generic XML reader and writer. The descriptor array and the lookup derived from it are static
 * and shared by all instances, and per-instance state is only the five values. setField(string,
 * object) stores a value under one of the five names and getObjectField returns it. AppInfo is
 * described as a struct element and is cast to TAppInfo, and the rest are plain text strings.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestAppStarted : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string SessionId;
        public string ClientId;
        public string ClientName;
        public TAppInfo AppInfo;

        /// <summary>
        /// fieldLookup below reads this array during static initialization, so moving this
        /// declaration under it would leave the array null at that point.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("AppInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)             
        };

        /// <summary>
        /// A repeated XmlTag among the descriptors makes ToDictionary throw and the class fail to
        /// load.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        public        TRequestAppStarted ()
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
        /// Both typed overloads return false for any name, because every value here is a string or
        /// TAppInfo.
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
            // A case-sensitive match picks the target. A null or unknown name yields false with
            // nothing changed, and a string field given a non-string value throws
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
            else if ("ClientName".Equals(fieldName))
            {
                ClientName = (String) value;
            }
            else if ("AppInfo".Equals(fieldName))
            {
                // Only a TAppInfo or null is accepted here; the reference is stored as given.
                AppInfo = (TAppInfo) value;
            }
            else
            {
                return false;
            }
            return true;
        }

        public bool getBooleanField(string fieldName)
        {
            // Each name throws, since the message has no bool, int or int-array values.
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
            // An unmatched or null name throws here instead of returning false as setField does.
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
            throw new ArgumentException();
        }
    }
}
