/*
 * Holds a client address element: a string addresstype attribute plus the element's own text, kept
 * in the ClientAddress field. The runtime writes both through the object setField and reads them
 * through getObjectField. The bool and int setters always return false, and the other getters
 * throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TClientAddress : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// fieldLookup is built from this array by tag, so these tags must stay unique and this
        /// array must be declared before it.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("ClientAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public string addresstype;
		public string ClientAddress;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// A later call for the same tag overwrites the earlier value. A non-string value throws
        /// InvalidCastException, and an unknown tag returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("addresstype".Equals(fieldName))
			{
				addresstype = (string) value;
				return true;
			}
			if ("ClientAddress".Equals(fieldName))
			{
				ClientAddress = (string) value;
				return true;
			}
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary>
        /// Both fields start as null, so a field that was never set returns null here instead of
        /// throwing.
        /// </summary>
        public object getObjectField(string fieldName)
        {
			if ("addresstype".Equals(fieldName))
			{
				return addresstype;
			}
			if ("ClientAddress".Equals(fieldName))
			{
				return ClientAddress;
			}
            throw new System.ArgumentException();
        }
    }
}
