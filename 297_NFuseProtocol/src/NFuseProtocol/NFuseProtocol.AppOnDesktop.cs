/*
 * Models a desktop element whose only data is a boolean value attribute, reached through
 * setField(string, bool) and getBooleanField. The object and int setters reject every tag by
 * returning false. The int, int-array and object getters throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TAppOnDesktop : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("value", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public bool value;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        /// <summary>
        /// Any tag other than value returns false and leaves value unchanged; value stays false if
        /// it is never set. this.value keeps the parameter from being assigned to itself.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
			if ("value".Equals(fieldName))
			{
				this.value = value;
				return true;
			}
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
			if ("value".Equals(fieldName))
			{
				return value;
			}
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
            throw new System.ArgumentException();
        }
    }
}
