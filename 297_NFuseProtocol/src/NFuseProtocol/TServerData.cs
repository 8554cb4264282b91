/*
 * Holds a server entry of two text values, ServerName and ServerType, mapped to fields by exact
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// One server of the farm with its type.
	/// </summary>
	public sealed class TServerData : BaseXmlMessage, XmlMessage {
		public String ServerName;
		public String ServerType;

		/// <summary>
		/// Both entries use UM_TEXT_VALUE; the table must come before fieldLookup because static
		/// initializers run in text order.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("ServerName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
		/// Later calls for the same name overwrite earlier ones; an unmatched name returns false
		/// and leaves the object as it was.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("ServerName".Equals(fieldName)) { ServerName = (String)value; return true; }
			if ("ServerType".Equals(fieldName)) { ServerType = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// Always throws ArgumentException, since there are no bool fields.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns null for a field never set, and throws ArgumentException for a name not listed.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("ServerName".Equals(fieldName)) { return ServerName; }
			if ("ServerType".Equals(fieldName)) { return ServerType; }
			throw new ArgumentException();
		}
	}
}
