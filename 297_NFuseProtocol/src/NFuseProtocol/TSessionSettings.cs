/*
 * Carries a session settings message made of fourteen string values, each described as a text
 * value in a static descriptor table that every instance shares through Fields and FieldLookup.
 * Incoming values arrive through the Object overload of setField, which checks the name against
 * each field in turn and stores the cast string. getObjectField walks the same names in the same
 * order to read them back. Because every field is a string, the bool and int setters and the bool,
 * int and int-array getters accept no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.obrotro.xml.rt;
namespace NFuseProtocol {
	public sealed class TSessionSettings : BaseXmlMessage, XmlMessage {
		public String ColorDepth;
		public String EncryptionLevel;
		public String AudioQuality;

		public String DomainName;
		public String UserName;

		public String FarmName;
		public String SpecialFolderRedirection;

		public String VirtualCOMPortEmulation;

		public String COMPortMapping;
		public String DisplaySize;

		public String ClientPrinterPortMapping;

		public String ClientPrinterSpooling;

		public String TWIDisableSessionSharing;
		public String EnableSessionSharing;
		/// <summary>
		/// Descriptor order follows the field declarations. A name added here also needs a branch
		/// in setField and getObjectField, because those methods match names against string
		/// literals and do not consult this table.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {new FieldDescriptor("ColorDepth", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("EncryptionLevel", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("AudioQuality", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("DomainName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("FarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("SpecialFolderRedirection", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("VirtualCOMPortEmulation", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("COMPortMapping", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("DisplaySize", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("ClientPrinterPortMapping", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("ClientPrinterSpooling", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("TWIDisableSessionSharing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("EnableSessionSharing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};

		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		/// <summary>
		/// Static initializers run in textual order, so fields is already set when this runs;
		/// moving this above fields would hand ToDictionary a null source. Duplicate XmlTag values
		/// would throw during type initialization.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public Dictionary<String, FieldDescriptor> FieldLookup {
			get { return fieldLookup; }
		}

		/// <summary>
		/// Always returns false: no field of this type is a bool, so no name is accepted and
		/// nothing changes.
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
		    return false;
		}

		public bool setField(String fieldName, int value)
		{
		    return false;
		}

		/// <summary>
		/// Name matching is ordinal and case-sensitive, so "colordepth" falls through every branch
		/// and returns false. A null name also returns false. A non-string value throws
		/// InvalidCastException, while a null value passes the cast and is stored as null.
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			if ("ColorDepth".Equals(fieldName)) {
				ColorDepth = (String)value;
				return true;
			}
			if ("EncryptionLevel".Equals(fieldName)) {
				EncryptionLevel = (String)value;
				return true;
			}
			if ("AudioQuality".Equals(fieldName)) {
				AudioQuality = (String)value;
				return true;
			}
			if ("DomainName".Equals(fieldName)) {
				DomainName = (String)value;
				return true;
			}
			if ("UserName".Equals(fieldName)) {
				UserName = (String)value;
				return true;
			}
			if ("FarmName".Equals(fieldName)) {
				FarmName = (String)value;
				return true;
			}
			if ("SpecialFolderRedirection".Equals(fieldName)) {
				SpecialFolderRedirection = (String)value;
				return true;
			}
			if ("VirtualCOMPortEmulation".Equals(fieldName)) {
				VirtualCOMPortEmulation = (String)value;
				return true;
			}
			if ("COMPortMapping".Equals(fieldName)) {
				COMPortMapping = (String)value;
				return true;
			}
			if ("DisplaySize".Equals(fieldName)) {
				DisplaySize = (String)value;
				return true;
			}
			if ("ClientPrinterPortMapping".Equals(fieldName)) {
				ClientPrinterPortMapping = (String)value;
				return true;
			}
			if ("ClientPrinterSpooling".Equals(fieldName)) {
				ClientPrinterSpooling = (String)value;
				return true;
			}
			if ("TWIDisableSessionSharing".Equals(fieldName)) {
				TWIDisableSessionSharing = (String)value;
				return true;
			}
			if ("EnableSessionSharing".Equals(fieldName)) {
				EnableSessionSharing = (String)value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Throws for every name, including valid string fields, because no field here is read as a
		/// bool.
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
			throw new ArgumentException();
		}

		public int getIntField(String fieldName)
		{
			throw new ArgumentException();
		}

		public int[] getIntArrayField(String fieldName)
		{
			throw new ArgumentException();
		}

		/// <summary>
		/// Unlike setField, an unknown name here throws ArgumentException instead of returning
		/// false. A field that was never set returns null.
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			if ("ColorDepth".Equals(fieldName))
				return ColorDepth;
			if ("EncryptionLevel".Equals(fieldName))
				return EncryptionLevel;
			if ("AudioQuality".Equals(fieldName))
				return AudioQuality;
			if ("DomainName".Equals(fieldName))
				return DomainName;
			if ("UserName".Equals(fieldName))
				return UserName;
			if ("FarmName".Equals(fieldName))
				return FarmName;
			if ("SpecialFolderRedirection".Equals(fieldName))
				return SpecialFolderRedirection;
			if ("VirtualCOMPortEmulation".Equals(fieldName))
				return VirtualCOMPortEmulation;
			if ("COMPortMapping".Equals(fieldName))
				return COMPortMapping;
			if ("DisplaySize".Equals(fieldName))
				return DisplaySize;
			if ("ClientPrinterPortMapping".Equals(fieldName))
				return ClientPrinterPortMapping;
			if ("ClientPrinterSpooling".Equals(fieldName))
				return ClientPrinterSpooling;
			if ("TWIDisableSessionSharing".Equals(fieldName))
				return TWIDisableSessionSharing;
			if ("EnableSessionSharing".Equals(fieldName))
				return EnableSessionSharing;

			throw new ArgumentException();
		}

	}
}
