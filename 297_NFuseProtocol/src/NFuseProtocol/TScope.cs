/*
 * Holds one scope element, the traverse attribute and the element text, written and read by exact
 * tag name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	/// <summary>
	/// Folder scope of an enumeration, with the traverse mode as an attribute.
	/// </summary>
	public sealed class TScope : BaseXmlMessage, XmlMessage {
		public String traverse;
		public String Scope;

		/// <summary>
		/// Read by fieldLookup's initializer, so it must be declared above it.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("traverse", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("Scope", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		/// <summary>
		/// Shared by all instances; two descriptors with the same tag would make ToDictionary throw
		/// during type initialization.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// Both value-type overloads refuse every name because all fields are strings.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Names match case-sensitively: Traverse or scope would return false and set nothing.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("traverse".Equals(fieldName)) { traverse = (String)value; return true; }
			if ("Scope".Equals(fieldName)) { Scope = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// A name other than traverse or Scope throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("traverse".Equals(fieldName)) { return traverse; }
			if ("Scope".Equals(fieldName)) { return Scope; }
			throw new ArgumentException();
		}
	}
}
