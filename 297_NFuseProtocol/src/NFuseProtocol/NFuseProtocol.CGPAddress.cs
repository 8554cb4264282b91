/*
 * Holds an address element made of an addresstype attribute and the element's own text. Both parts
 * are strings, so they are written through the object setField and read through getObjectField.
 * The bool and int setters always return false, and the other getters throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
        public sealed class TCGPAddress : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The element's text is described with the tag CGPAddress and
        /// XmlType.UM_CURRENT_ELEMENT_VALUE, while addresstype is an attribute. fieldLookup is
        /// built from this array, which must therefore be initialized first.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("CGPAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public string addresstype;
		public string CGPAddress;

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
        /// A null value is stored without error, because casting null to string succeeds. A
        /// non-string value throws InvalidCastException, and any other tag returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("addresstype".Equals(fieldName))
			{
				addresstype = (string) value;
				return true;
			}
			if ("CGPAddress".Equals(fieldName))
			{
				CGPAddress = (string) value;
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

        public object getObjectField(string fieldName)
        {
			if ("addresstype".Equals(fieldName))
			{
				return addresstype;
			}
			if ("CGPAddress".Equals(fieldName))
			{
				return CGPAddress;
			}
            throw new System.ArgumentException();
        }
    }
}
