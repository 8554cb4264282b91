/*
 * Holds one sound-type message: a boolean minimum attribute plus a string taken from the element's
 * own value. The bool setter and getter handle only minimum, the Object setter and getObjectField
 * handle only SoundType, and the int paths accept no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol {
	// szChildItemName could be [mm | lo | hi]
	// How bad should we need the sound to be? This enum is a quality of service type issue
	public sealed class TSoundType : BaseXmlMessage, XmlMessage {
		public Boolean minimum;
		public String SoundType;

		/// <summary>
		/// The boolean is an attribute while the string is the element value, so each of the two
		/// fields reaches this object through a different setField overload.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { new FieldDescriptor("minimum", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE), new FieldDescriptor("SoundType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };

		public FieldDescriptor[] Fields {
			get { return fields; }
		}

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

		public Dictionary<String, FieldDescriptor> FieldLookup {
			get { return fieldLookup; }
		}

		public bool setField(String fieldName, bool value){
			if ("minimum".Equals(fieldName)) {
				minimum = value;
				return true;
			}
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("SoundType".Equals(fieldName)) {
				SoundType = (String)value;
				return true;
			}
			return false;
		}

		public bool getBooleanField(String fieldName) {
			if ("minimum".Equals(fieldName))
				return minimum;

			throw new ArgumentException();
		}

		public int getIntField(String fieldName) {
			throw new ArgumentException();
		}

		public int[] getIntArrayField(String fieldName) {
			throw new ArgumentException();
		}

		/// <summary>
		/// Asking for minimum here throws, because it is read only through getBooleanField.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("SoundType".Equals(fieldName))
				return SoundType;

			throw new ArgumentException();
		}
	}
}
