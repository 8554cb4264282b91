/*
 * Carries one application entry of the message model. It holds string attributes and texts,
 * repeated detail, icon and client-type entries, a sequence number, and nested structures for data
 * type, host id and permissions. The runtime finds a tag in the descriptor table and calls the
 * setField overload that matches the descriptor's type. SeqNo, the only UM_INT field, goes through
 * the int overload and getIntField; every other field goes through the object overload and
 * getObjectField. Boolean and int-array access is not supported and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TAppData : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// type is the only UM_ATTRIBUTE entry. Details, IconData and ClientType are the array
        /// fields, and ClientType holds strings rather than structures. fieldLookup is built from
        /// this array after it, so this declaration order must hold and no tag may repeat.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("FName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("Details", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("IconData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("SeqNo", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("DataType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("RadeOfflineMode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("HostId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("Permissions", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup =
            fields.ToDictionary(field => field.XmlTag);

		public string type;
		public string InName;
		public string FName;
		public TDetails[] Details;
		public TIconData[] IconData;
		/// <summary>
		/// Stays 0 until a SeqNo value is set, so a getIntField result of 0 cannot tell an unset
		/// number from a real zero.
		/// </summary>
		public int SeqNo;
		public TDataType DataType;
		public string ServerType;
		public string[] ClientType;
		public string RadeOfflineMode;
		public THostId HostId;
		public string SessionId;
		public TPermissions Permissions;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary>
        /// An int for SeqNo must come through this overload, because the object overload has no
        /// SeqNo branch and would return false for it.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            if ("SeqNo".Equals(fieldName))
            {
                SeqNo = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each branch casts and stores its value. Details, IconData and ClientType are handed by
        /// reference to ExtendArray together with the cast element. Scalar and structure fields are
        /// replaced outright, so a second type value overwrites the first. A value of the wrong
        /// type throws InvalidCastException, and an unmatched tag returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
			if ("type".Equals(fieldName))
			{
				type = (string) value;
				return true;
			}
			if ("InName".Equals(fieldName))
			{
				InName = (string) value;
				return true;
			}
			if ("FName".Equals(fieldName))
			{
				FName = (string) value;
				return true;
			}
			if ("Details".Equals(fieldName))
			{
                ExtendArray(ref Details, (TDetails) value);
				return true;
			}
			if ("IconData".Equals(fieldName))
			{
                ExtendArray(ref IconData, (TIconData) value);
				return true;
			}
			if ("DataType".Equals(fieldName))
			{
				DataType = (TDataType) value;
				return true;
			}
			if ("ServerType".Equals(fieldName))
			{
				ServerType = (string) value;
				return true;
			}
			if ("ClientType".Equals(fieldName))
			{
                ExtendArray(ref ClientType, (string) value);
				return true;
			}
			if ("RadeOfflineMode".Equals(fieldName))
			{
				RadeOfflineMode = (string) value;
				return true;
			}
			if ("HostId".Equals(fieldName))
			{
				HostId = (THostId) value;
				return true;
			}
			if ("SessionId".Equals(fieldName))
			{
				SessionId = (string) value;
				return true;
			}
			if ("Permissions".Equals(fieldName))
			{
				Permissions = (TPermissions) value;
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
            if ("SeqNo".Equals(fieldName))
            {
                return SeqNo;
            }
            throw new System.ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary>
        /// Arrays come back as the field references themselves, not copies. SeqNo has no branch
        /// here and throws like any unknown tag; read it through getIntField.
        /// </summary>
        public object getObjectField(string fieldName)
        {
			if ("type".Equals(fieldName))
			{
				return type;
			}
			if ("InName".Equals(fieldName))
			{
				return InName;
			}
			if ("FName".Equals(fieldName))
			{
				return FName;
			}
			if ("Details".Equals(fieldName))
			{
				return Details;
			}
			if ("IconData".Equals(fieldName))
			{
				return IconData;
			}
			if ("DataType".Equals(fieldName))
			{
				return DataType;
			}
			if ("ServerType".Equals(fieldName))
			{
				return ServerType;
			}
			if ("ClientType".Equals(fieldName))
			{
				return ClientType;
			}
			if ("RadeOfflineMode".Equals(fieldName))
			{
				return RadeOfflineMode;
			}
			if ("HostId".Equals(fieldName))
			{
				return HostId;
			}
			if ("SessionId".Equals(fieldName))
			{
				return SessionId;
			}
			if ("Permissions".Equals(fieldName))
			{
				return Permissions;
			}
            throw new System.ArgumentException();
        }
    }
}
