/*
 * Carries the requested icon size, bpp and format as three attribute strings. They are kept as
 * text rather than numbers, so a size of 32 is held as the string "32". setField(Object) casts
 * each to String and stores it, and getObjectField reads it back. Names are matched exactly; an
 * unknown name yields false on set or ArgumentException on get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Icon size, depth and format that an application request asks for.
	/// </summary>
	public sealed class TDesiredIconData : BaseXmlMessage, XmlMessage {
		public String size;
		public String bpp;
		public String format;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("size", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("bpp", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("format", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		public bool setField(String fieldName, bool value) {
			return false;
		}

		/// <summary>
		/// size and bpp are strings, so passing either as an int here returns false and stores
		/// nothing.
		/// </summary>
		public bool setField(String fieldName, int value) {
			return false;
		}

		public bool setField(String fieldName, Object value) {
			if ("size".Equals(fieldName)) { size = (String)value; return true; }
			if ("bpp".Equals(fieldName)) { bpp = (String)value; return true; }
			if ("format".Equals(fieldName)) { format = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("size".Equals(fieldName)) { return size; }
			if ("bpp".Equals(fieldName)) { return bpp; }
			if ("format".Equals(fieldName)) { return format; }
			throw new ArgumentException();
		}
	}
}
