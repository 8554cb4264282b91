/*
 * Carries five string values for one message and lets a generic XML layer set and read them by
 * name. The static descriptor array and the lookup keyed by XmlTag are shared by every instance,
 * and each instance stores only its five strings. A reader populates a fresh instance through
 * setField(string, object), and a writer pulls values back through getObjectField using the same
 * five names. Unlike the messages beside it, this one has Ticket and LicenseType values and no
 * SessionId.
 */
namespace RadeProtocol
{
    using System;
    using com.obrotro.xml.rt;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TRequestLicense : BaseXmlMessage, XmlMessage
    {
        public string Routing;
        public string Ticket;
        public string ClientId;
        public string ClientName;
        public string LicenseType;

        /// <summary>
        /// Static field initializers run in declaration order, so this array must come before
        /// fieldLookup, which reads it.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
            new FieldDescriptor ("Routing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor ("LicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)             
        };

        /// <summary>
        /// Building the dictionary fails with an exception if any two descriptors have the same
        /// XmlTag.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary (field => field.XmlTag);
        

        
        
        
        
        /// <summary>
        /// Every value stays null until it is assigned directly or through setField.
        /// </summary>
        public        TRequestLicense ()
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
        /// There are no bool or int values, so both overloads return false whatever the name.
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
            // Matching is ordinal and case-sensitive. A null or unrecognised name returns false
            // without changing anything, and a non-string value throws InvalidCastException.
            if ("Routing".Equals(fieldName))
            {
                Routing = (String) value;
            }
            else if ("Ticket".Equals(fieldName))
            {
                Ticket = (String) value;
            }
            else if ("ClientId".Equals(fieldName))
            {
                ClientId = (String) value;
            }
            else if ("ClientName".Equals(fieldName))
            {
                ClientName = (String) value;
            }
            else if ("LicenseType".Equals(fieldName))
            {
                LicenseType = (String) value;
            }
            else
            {
                return false;
            }
            return true;
        }

        public bool getBooleanField(string fieldName)
        {
            // These typed getters throw for any name, as no such values exist here.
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
            // A null or unrecognised name throws ArgumentException, unlike the false result from
            // setField.
            if ("Routing".Equals(fieldName))
            {
                return Routing;
            }
            else if ("Ticket".Equals(fieldName))
            {
                return Ticket;
            }
            else if ("ClientId".Equals(fieldName))
            {
                return ClientId;
            }
            else if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }
            else if ("LicenseType".Equals(fieldName))
            {
                return LicenseType;
            }
            throw new ArgumentException();
        }
    }
}
