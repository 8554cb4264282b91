/*
 * Collects a set of application entries together with their scope, client cookies, license type
 * and error details. AppData entries are kept in a List and added one at a time through
 * ExtendList. When the runtime reads the AppData tag, it gets an array copied from that list.
 * ClientCookie stays a plain array handled by ExtendArray. No field is boolean or int, so those
 * setters return false and those getters throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TAppDataSet : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("Scope", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("AppData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("ClientCookie", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("RadeLicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public TScope Scope;
		/// <summary>
		/// The capacity of 20 only sizes the initial buffer. The list starts empty, not null, and
		/// grows as entries are added.
		/// </summary>
		public List<TAppData> AppDataList = new List<TAppData>(20);
		public TClientCookie[] ClientCookie;
		/// <summary>
		/// Each read calls ToArray, which builds a new array. So getObjectField("AppData") returns
		/// a snapshot: editing that array leaves AppDataList unchanged, and entries added later do
		/// not appear in it.
		/// </summary>
		private TAppData[] AppData
		{
			get
			{
                return AppDataList.ToArray();
			}
		}
		public string RadeLicenseType;
		public string ErrorId;
		public string BrowserError;
		public TMPSError MPSError;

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
        /// The AppData tag goes to the list through ExtendList, and ClientCookie goes through
        /// ExtendArray; each receives its field by reference. Every other tag overwrites its field,
        /// and an unknown tag returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("Scope".Equals(fieldName))
			{
				Scope = (TScope) value;
				return true;
			}
			if ("AppData".Equals(fieldName))
			{
				ExtendList(ref AppDataList, (TAppData) value);
				return true;
			}
			if ("ClientCookie".Equals(fieldName))
			{
                ExtendArray(ref ClientCookie, (TClientCookie) value);
				return true;
			}
			if ("RadeLicenseType".Equals(fieldName))
			{
				RadeLicenseType = (string) value;
				return true;
			}
			if ("ErrorId".Equals(fieldName))
			{
				ErrorId = (string) value;
				return true;
			}
			if ("BrowserError".Equals(fieldName))
			{
				BrowserError = (string) value;
				return true;
			}
			if ("MPSError".Equals(fieldName))
			{
				MPSError = (TMPSError) value;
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
        /// AppData is rebuilt from the list on each call; every other field is returned as stored.
        /// </summary>
        public object getObjectField(string fieldName)
        {
			if ("Scope".Equals(fieldName))
			{
				return Scope;
			}
			if ("AppData".Equals(fieldName))
			{
				return AppData;
			}
			if ("ClientCookie".Equals(fieldName))
			{
				return ClientCookie;
			}
			if ("RadeLicenseType".Equals(fieldName))
			{
				return RadeLicenseType;
			}
			if ("ErrorId".Equals(fieldName))
			{
				return ErrorId;
			}
			if ("BrowserError".Equals(fieldName))
			{
				return BrowserError;
			}
			if ("MPSError".Equals(fieldName))
			{
				return MPSError;
			}

            throw new System.ArgumentException();
        }
    }
}
