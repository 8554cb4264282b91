/*
 * Maps one application-details element to public fields and back. The static descriptor table
 * names each field with its FieldType and XmlType, and fieldLookup indexes that table by tag.
 * setField and getObjectField dispatch on the same names with exact, case-sensitive matches.
 * Repeated elements such as Settings, Icon and FileType reach the object one at a time through
 * setField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Details of an application that the request asked for: settings, icons, file types and the
	/// assigned desktop.
	/// </summary>
	public sealed class TDetails : BaseXmlMessage, XmlMessage {
		public TSettings[] Settings;
		public TContentSettings[] ContentSettings;
		public String[] Icon;
		public TFileType[] FileType;
		public String FullIconHash;
		public String FullIconData;
		public TDesktopInfo DesktopInfo;

		/// <summary>
		/// Must stay above fieldLookup, because static initializers run in text order; moved below
		/// it, this would still be null when ToDictionary runs and type initialization would fail.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Settings", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("ContentSettings", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("Icon", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("FileType", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("FullIconHash", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("FullIconData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("DesktopInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		/// <summary>
		/// Built once per type from the table; two descriptors with the same XmlTag would make
		/// ToDictionary throw, so tags must stay unique.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			// Each call carries a single element, which is cast to the element type and handed
			// with the array by reference to ExtendArray, so the array itself may be replaced; a
			// wrong type throws InvalidCastException, and an unlisted name returns false.
			if ("Settings".Equals(fieldName)) { ExtendArray(ref Settings, (TSettings)value); return true; }
			if ("ContentSettings".Equals(fieldName)) { ExtendArray(ref ContentSettings, (TContentSettings)value); return true; }
			if ("Icon".Equals(fieldName)) { ExtendArray(ref Icon, (String)value); return true; }
			if ("FileType".Equals(fieldName)) { ExtendArray(ref FileType, (TFileType)value); return true; }
			if ("FullIconHash".Equals(fieldName)) { FullIconHash = (String)value; return true; }
			if ("FullIconData".Equals(fieldName)) { FullIconData = (String)value; return true; }
			if ("DesktopInfo".Equals(fieldName)) { DesktopInfo = (TDesktopInfo)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns arrays and structs as stored, so changes made through the result show in this
		/// object; an unknown name throws ArgumentException rather than returning null.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("Settings".Equals(fieldName)) { return Settings; }
			if ("ContentSettings".Equals(fieldName)) { return ContentSettings; }
			if ("Icon".Equals(fieldName)) { return Icon; }
			if ("FileType".Equals(fieldName)) { return FileType; }
			if ("FullIconHash".Equals(fieldName)) { return FullIconHash; }
			if ("FullIconData".Equals(fieldName)) { return FullIconData; }
			if ("DesktopInfo".Equals(fieldName)) { return DesktopInfo; }
			throw new ArgumentException();
		}
	}
}
