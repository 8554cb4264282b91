/*
 * Represents a start-menu element with three parts: a boolean value attribute, a root attribute,
 * and the element's own text, stored in the field named after the tag. The bool overloads handle
 * value only. The object overloads handle root and AppInStartmenu. No int access is supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TAppInStartmenu : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("value", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("root", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("AppInStartmenu", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public bool value;
		public string root;
		public string AppInStartmenu;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(string fieldName, bool value)
        {
			// this. is needed because the parameter has the field's name. Without it, the
			// parameter would be assigned to itself and the field would stay false.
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

        /// <summary>
        /// Passing value here returns false, since the bool arrives through the other overload. A
        /// non-string for root or AppInStartmenu throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("root".Equals(fieldName))
			{
				root = (string) value;
				return true;
			}
			if ("AppInStartmenu".Equals(fieldName))
			{
				AppInStartmenu = (string) value;
				return true;
			}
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

        /// <summary>
        /// Asking for value here throws ArgumentException; it is read only through getBooleanField.
        /// </summary>
        public object getObjectField(string fieldName)
        {
			if ("root".Equals(fieldName))
			{
				return root;
			}
			if ("AppInStartmenu".Equals(fieldName))
			{
				return AppInStartmenu;
			}
            throw new System.ArgumentException();
        }
    }
}
