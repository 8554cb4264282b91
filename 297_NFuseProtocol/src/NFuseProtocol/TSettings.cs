/*
 * Models an application settings message that mixes booleans, integers, strings, nested message
 * objects and a repeated TNamedValue list, each listed in a static descriptor table with its field
 * type and XML placement. A reader hands each value to the setField overload that matches its
 * descriptor type: bool for the three UM_BOOL entries, int for the four UM_INT entries, and Object
 * for strings, structs and array entries. The getters follow the same split, so asking
 * getObjectField for a bool or int name throws. NamedValue entries are passed one at a time to
 * BaseXmlMessage.ExtendArray, together with the field by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
	public sealed class TSettings : BaseXmlMessage, XmlMessage {
		// true if the app is currently disabled
		public Boolean appisdisabled;
		// true if the app is on the desktop
		public Boolean appisdesktop;
		// folder containing the app
		public String Folder;
		public String Description;
		// Window to windored-out apps
		public int WinWidth;
		public int WinHeight;
		public int WinColor;
		public String WinType;
		public int WinScale;
		/// <summary>
		/// Nested message objects stay null until setField receives an instance under their name.
		/// </summary>
		public TSoundType SoundType;

		public TVideoType VideoType;

		public TEncryption Encryption;
		
		public TAppOnDesktop AppOnDesktop;
		
		public TAppInStartmenu AppInStartmenu;
		// additional optional data for deployment
		public TNamedValue[] NamedValue;
		// additional data for RTWI applications
		public String PublisherName;
		// SSL Enabled state
		public String SSLEnabled;
		// Indicates if this particular application has been disabled for remote access
		public Boolean RemoteAccessEnabled;

		public String RadeInitialApp;
		public String RadeExtraCmdLine;
		public String RadeRunSaferLevel;
		public String HasClientHostedApps;
		public String UseRTWIMode;
		public String UseConnectionBar;

		/// <summary>
		/// Not every boolean is an attribute: RemoteAccessEnabled is read from a text value like
		/// the strings, while appisdisabled and appisdesktop come from attributes. The five struct
		/// entries and NamedValue use the current element's name, and NamedValue is the only entry
		/// marked as an array.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
				new FieldDescriptor("appisdisabled", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE), 
				new FieldDescriptor("appisdesktop", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE), 
				new FieldDescriptor("Folder", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("WinWidth", FieldType.UM_INT, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("WinHeight", FieldType.UM_INT, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("WinColor", FieldType.UM_INT, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("WinType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("WinScale", FieldType.UM_INT, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("SoundType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("VideoType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("Encryption", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("AppOnDesktop", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("AppInStartmenu", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("NamedValue", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
				new FieldDescriptor("PublisherName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("SSLEnabled", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("RemoteAccessEnabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("RadeInitialApp", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("RadeExtraCmdLine", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("RadeRunSaferLevel", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("HasClientHostedApps", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("UseRTWIMode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
				new FieldDescriptor("UseConnectionBar", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
				};

		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		/// <summary>
		/// Depends on fields being initialized first, which textual order guarantees. Keys come
		/// from each descriptor's XmlTag, and a duplicate would make type initialization fail.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public Dictionary<String, FieldDescriptor> FieldLookup {
			get { return fieldLookup; }
		}

		/// <summary>
		/// Accepts exactly the three UM_BOOL names. Any other name, including an int or string
		/// field, returns false and leaves the object unchanged.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			if ("appisdisabled".Equals(fieldName)) {
				appisdisabled = value;
				return true;
			}
			if ("appisdesktop".Equals(fieldName)) {
				appisdesktop = value;
				return true;
			}
			if ("RemoteAccessEnabled".Equals(fieldName)) {
				RemoteAccessEnabled = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts only the four UM_INT names. Integers that are never set keep their default of
		/// zero.
		/// </summary>
		public bool setField(String fieldName, int value) {
			if ("WinWidth".Equals(fieldName)) {
				WinWidth = value;
				return true;
			}
			if ("WinHeight".Equals(fieldName)) {
				WinHeight = value;
				return true;
			}
			if ("WinColor".Equals(fieldName)) {
				WinColor = value;
				return true;
			}
			if ("WinScale".Equals(fieldName)) {
				WinScale = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each cast must match the field's type, so passing a TVideoType under "SoundType" throws
		/// InvalidCastException. A null value passes every cast and clears the field.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Folder".Equals(fieldName)) {
				Folder = (String)value;
				return true;
			}
			if ("Description".Equals(fieldName)) {
				Description = (String)value;
				return true;
			}
			if ("WinType".Equals(fieldName)) {
				WinType = (String)value;
				return true;
			}
			if ("SoundType".Equals(fieldName)) {
				SoundType = (TSoundType)value;
				return true;
			}
			if ("VideoType".Equals(fieldName)) {
				VideoType = (TVideoType)value;
				return true;
			}
			if ("Encryption".Equals(fieldName)) {
				Encryption = (TEncryption)value;
				return true;
			}
			if ("AppOnDesktop".Equals(fieldName)) {
				AppOnDesktop = (TAppOnDesktop)value;
				return true;
			}
			if ("AppInStartmenu".Equals(fieldName)) {
				AppInStartmenu = (TAppInStartmenu)value;
				return true;
			}
			// The array is passed by reference so the helper can assign a new array to the field.
			// Each call carries one TNamedValue, matching the UM_ARRAY_STRUCT descriptor.
			if ("NamedValue".Equals(fieldName)) {
				BaseXmlMessage.ExtendArray(ref this.NamedValue, (TNamedValue)value);
				return true;
			}
			if ("PublisherName".Equals(fieldName)) {
				PublisherName = (String)value;
				return true;
			}
			if ("SSLEnabled".Equals(fieldName)) {
				SSLEnabled = (String)value;
				return true;
			}
			if ("RadeInitialApp".Equals(fieldName)) {
				RadeInitialApp = (String)value;
				return true;
			}
			if ("RadeExtraCmdLine".Equals(fieldName)) {
				RadeExtraCmdLine = (String)value;
				return true;
			}
			if ("RadeRunSaferLevel".Equals(fieldName)) {
				RadeRunSaferLevel = (String)value;
				return true;
			}
			if ("HasClientHostedApps".Equals(fieldName)) {
				HasClientHostedApps = (String)value;
				return true;
			}
			if ("UseRTWIMode".Equals(fieldName)) {
				UseRTWIMode = (String)value;
				return true;
			}
			if ("UseConnectionBar".Equals(fieldName)) {
				UseConnectionBar = (String)value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads back only the three bool fields. An unset one returns false, and any other name
		/// throws ArgumentException.
		/// </summary>
		public bool getBooleanField(String fieldName) {
			if ("appisdisabled".Equals(fieldName))
				return appisdisabled;
			if ("appisdesktop".Equals(fieldName))
				return appisdesktop;
			if ("RemoteAccessEnabled".Equals(fieldName))
				return RemoteAccessEnabled;

			throw new ArgumentException();
		}

		/// <summary>
		/// Returns one of the four window integers. Any other name throws, unlike setField(String,
		/// int), which returns false.
		/// </summary>
		public int getIntField(String fieldName) {
			if ("WinWidth".Equals(fieldName))
				return WinWidth;
			if ("WinHeight".Equals(fieldName))
				return WinHeight;
			if ("WinColor".Equals(fieldName))
				return WinColor;
			if ("WinScale".Equals(fieldName))
				return WinScale;

			throw new ArgumentException();
		}

		/// <summary>
		/// No int-array field is declared, so every name throws.
		/// </summary>
		public int[] getIntArrayField(String fieldName) {
			throw new ArgumentException();
		}

		/// <summary>
		/// NamedValue is returned as the array reference itself, which is null until the first
		/// entry is stored. Struct fields likewise return null when unset.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("Folder".Equals(fieldName))
				return Folder;
			if ("Description".Equals(fieldName))
				return Description;
			if ("WinType".Equals(fieldName))
				return WinType;
			if ("SoundType".Equals(fieldName))
				return SoundType;
			if ("VideoType".Equals(fieldName))
				return VideoType;
			if ("Encryption".Equals(fieldName))
				return Encryption;
			if ("AppOnDesktop".Equals(fieldName))
				return AppOnDesktop;
			if ("AppInStartmenu".Equals(fieldName))
				return AppInStartmenu;
			if ("NamedValue".Equals(fieldName))
				return NamedValue;
			if ("PublisherName".Equals(fieldName))
				return PublisherName;
			if ("SSLEnabled".Equals(fieldName))
				return SSLEnabled;
			if ("RadeInitialApp".Equals(fieldName))
				return RadeInitialApp;
			if ("RadeExtraCmdLine".Equals(fieldName))
				return RadeExtraCmdLine;
			if ("RadeRunSaferLevel".Equals(fieldName))
				return RadeRunSaferLevel;
			if ("HasClientHostedApps".Equals(fieldName))
				return HasClientHostedApps;
			if ("UseRTWIMode".Equals(fieldName))
				return UseRTWIMode;
			if ("UseConnectionBar".Equals(fieldName))
				return UseConnectionBar;

			throw new ArgumentException();
		}
	}
}
