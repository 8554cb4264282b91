/*
 * Holds two strings about a desktop, its assignment type and its host name, both text-valued
 * elements set and read by name. setField(Object) casts and stores either one and returns false
 * for other names. getObjectField throws ArgumentException for names it does not know. The
 * descriptor table and its lookup are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// How a desktop is assigned, and the host already assigned to the user.
	/// </summary>
	public sealed class TDesktopInfo : BaseXmlMessage, XmlMessage {
		public String DesktopAssignmentType;
		/// <summary>
		/// Stays null until set. Nothing ties it to DesktopAssignmentType, so a host name can be
		/// stored with any assignment type, or with none.
		/// </summary>
		public String DesktopHostName;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("DesktopAssignmentType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("DesktopHostName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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

		public bool setField(String fieldName, Object value) {
			if ("DesktopAssignmentType".Equals(fieldName)) { DesktopAssignmentType = (String)value; return true; }
			if ("DesktopHostName".Equals(fieldName)) { DesktopHostName = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("DesktopAssignmentType".Equals(fieldName)) { return DesktopAssignmentType; }
			if ("DesktopHostName".Equals(fieldName)) { return DesktopHostName; }
			throw new ArgumentException();
		}
	}
}
