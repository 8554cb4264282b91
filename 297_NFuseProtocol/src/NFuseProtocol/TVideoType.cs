/*
 * Holds a video type as the element's own text, written and read under the single name VideoType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Video quality of an application's sessions.
	/// </summary>
	public sealed class TVideoType : BaseXmlMessage, XmlMessage {
		public String VideoType;

		/// <summary>
		/// One entry, so fieldLookup holds a single key.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("VideoType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Matching is case-sensitive, so videotype returns false; null clears the field, and a
		/// non-string throws InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("VideoType".Equals(fieldName)) { VideoType = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// Throws ArgumentException for every name, since no bool field exists, and the int getters
		/// below do the same.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Unknown names throw ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("VideoType".Equals(fieldName)) { return VideoType; }
			throw new ArgumentException();
		}
	}
}
