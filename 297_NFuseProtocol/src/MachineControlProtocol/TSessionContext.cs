/*
 * Collects session context entries, each a name and value pair, as the reader supplies them one at
 * a time. setField(Object) accepts only the name SessionContextEntry and hands each entry to
 * ExtendArray with the array by reference. getObjectField returns that array itself, so a caller
 * can change the stored entries through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// Access conditions of a request, one entry per named condition.
	/// </summary>
	public sealed class TSessionContext : BaseXmlMessage, XmlMessage {
		public TSessionContextEntry[] SessionContextEntry;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("SessionContextEntry", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
			// Until the first entry is handled the array is null, not empty. A value of any other
			// class throws InvalidCastException.
			if ("SessionContextEntry".Equals(fieldName)) { ExtendArray(ref SessionContextEntry, (TSessionContextEntry)value); return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException(); }

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("SessionContextEntry".Equals(fieldName)) { return SessionContextEntry; }
			throw new ArgumentException();
		}
	}
}
