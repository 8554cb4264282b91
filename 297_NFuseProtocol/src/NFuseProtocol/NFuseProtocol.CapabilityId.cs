/*
 * Holds a capability identifier element: a string type attribute plus the element's own text, kept
 * in the CapabilityId field. The runtime writes both through the object setField and reads them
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
    public sealed class TCapabilityId : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// fieldLookup is built from this array by tag, so these tags must stay unique and this
        /// array must be declared before it.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("CapabilityId", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public string type;
		public string CapabilityId;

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
        /// A null value is stored as null. A value that is not a string throws
        /// InvalidCastException, and any tag other than the two listed returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("type".Equals(fieldName))
			{
				type = (string) value;
				return true;
			}
			if ("CapabilityId".Equals(fieldName))
			{
				CapabilityId = (string) value;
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
        /// Any other tag, including a different letter case such as "Type", throws
        /// ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
			if ("type".Equals(fieldName))
			{
				return type;
			}
			if ("CapabilityId".Equals(fieldName))
			{
				return CapabilityId;
			}
            throw new System.ArgumentException();
        }
    }
}
