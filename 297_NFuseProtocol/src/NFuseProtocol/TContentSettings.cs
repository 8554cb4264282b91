/*
 * Holds the settings of one published item and splits its members by value kind across the
 * runtime's typed accessors. The two flags, appisdisabled and RemoteAccessEnabled, go only through
 * setField(bool) and getBooleanField. The strings and the AppOnDesktop and AppInStartmenu objects
 * go only through setField(Object) and getObjectField. Asking the wrong accessor for a name throws
 * ArgumentException; for example, getObjectField for RemoteAccessEnabled throws. Setting a name
 * through the wrong overload returns false. The int accessors hold nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Settings of published content: its address, folder, description and shortcuts.
	/// </summary>
	public sealed class TContentSettings : BaseXmlMessage, XmlMessage {
		public bool appisdisabled;
		public String ContentAddress;
		public String Folder;
		public String Description;
		public bool RemoteAccessEnabled;
		public TAppOnDesktop AppOnDesktop;
		public TAppInStartmenu AppInStartmenu;

		/// <summary>
		/// The two UM_BOOL entries are exactly the names the bool overloads handle, and the other
		/// five are exactly the names the Object overloads handle.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("appisdisabled", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("ContentAddress", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Folder", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("RemoteAccessEnabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("AppOnDesktop", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("AppInStartmenu", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// An unset flag reads false, the default for bool, so a flag that was never set and one
		/// set to false look the same through getBooleanField.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			if ("appisdisabled".Equals(fieldName)) { appisdisabled = value; return true; }
			if ("RemoteAccessEnabled".Equals(fieldName)) { RemoteAccessEnabled = value; return true; }
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// A boxed bool passed here for appisdisabled does not match any name, so the call returns
		/// false and the flag stays unchanged.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ContentAddress".Equals(fieldName)) { ContentAddress = (String)value; return true; }
			if ("Folder".Equals(fieldName)) { Folder = (String)value; return true; }
			if ("Description".Equals(fieldName)) { Description = (String)value; return true; }
			if ("AppOnDesktop".Equals(fieldName)) { AppOnDesktop = (TAppOnDesktop)value; return true; }
			if ("AppInStartmenu".Equals(fieldName)) { AppInStartmenu = (TAppInStartmenu)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) {
			if ("appisdisabled".Equals(fieldName)) { return appisdisabled; }
			if ("RemoteAccessEnabled".Equals(fieldName)) { return RemoteAccessEnabled; }
			throw new ArgumentException();
		}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("ContentAddress".Equals(fieldName)) { return ContentAddress; }
			if ("Folder".Equals(fieldName)) { return Folder; }
			if ("Description".Equals(fieldName)) { return Description; }
			if ("AppOnDesktop".Equals(fieldName)) { return AppOnDesktop; }
			if ("AppInStartmenu".Equals(fieldName)) { return AppInStartmenu; }
			throw new ArgumentException();
		}
	}
}
