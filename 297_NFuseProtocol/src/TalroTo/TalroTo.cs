// THIS FILE IS MACHINE GENERATED - ANY CHANGES WILL BE OVERWRITTEN

using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace TalroTo
{
	/// <summary>
	/// Marshaller for the TalroTo document, which pairs the document name, its DTD file and the
	/// full set of XML tag names the shared runtime may meet in it.
	/// </summary>
	public sealed class TalroToMarshaller : XmlMarshall {
		/// <summary>
		/// These are static, so every marshaller instance reports the same DTD, document name and
		/// tag set through the three overrides below.
		/// </summary>
		private static readonly String DTD = "GalretiaSTA.dtd";
		private static readonly String DocumentName = "TalroTo";
		/// <summary>
		/// Fourteen tag names, including the message type names below without their T prefix, such
		/// as Control for TControl. getXmlTags returns this same static array, not a copy.
		/// </summary>
		private static readonly String[] XmlTag = { "ResponseError" , "ResponseTicketRefresh" , "RequestTicketRefresh" , "ResponseSave" , "RequestSave" , "Ticket" , "ResponseData" , "TicketData" , "Value" , "RequestData" , "ResponseTicket" , "AuthorityID" , "RequestTicket" , "Control"};
		/// <summary>
		/// Forwards the send version pair to the base constructor. The parameterless overload below
		/// relies on the base's default constructor instead.
		/// </summary>
		public TalroToMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) {}
		public TalroToMarshaller() {}
		public override String getDTDName() { return DTD; }
		public override String getDocumentName() { return DocumentName; }
		public override String[] getXmlTags() { return XmlTag; }
	}
	
	#region XmlMessage subtype: TAuthorityID
	/// <summary>
	/// authorityType comes from an attribute and AuthorityID from the element's own value. Both are
	/// strings, so only the Object setter and getter accept any name.
	/// </summary>
	public sealed class TAuthorityID : BaseXmlMessage, XmlMessage {
		//authorityType
		public String authorityType;
		//AuthorityID
		public String AuthorityID;

		/// <summary>
		/// Each descriptor's tag is the same string that setField and getObjectField compare
		/// against, so renaming a field means changing it in all three places.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("authorityType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
			new FieldDescriptor("AuthorityID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		/// <summary>
		/// Built once per type from the descriptor array. ToDictionary throws on a duplicate or
		/// null XmlTag, so a repeated tag would make the type fail to initialize. Keys compare
		/// case-sensitively.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// There are no bool or int fields here, so both typed setters return false for every name
		/// rather than throwing.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// The name match is ordinal and case-sensitive, so a null or unknown name falls through to
		/// false. A non-string value throws InvalidCastException, and a null value is stored as
		/// null.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("authorityType".Equals(fieldName)) { authorityType = (String)value; return true; }
			if ("AuthorityID".Equals(fieldName)) { AuthorityID = (String)value; return true; }
			return false;
		}

		/// <summary>
		/// For every name the typed getters throw ArgumentException, while the setters only return
		/// false. Callers must pick the accessor that matches the descriptor's FieldType.
		/// </summary>
		public bool getBooleanField(String fieldName) { throw new ArgumentException();}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns the stored reference, which stays null until setField assigns it. An unknown
		/// name throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("authorityType".Equals(fieldName)) { return authorityType; }
			if ("AuthorityID".Equals(fieldName)) { return AuthorityID; }
			throw new ArgumentException();
		}
	}
	#endregion XmlMessage subtype: TAuthorityID

	#region XmlMessage subtype: TControl
	/// <summary>
	/// Holds a single boolean read from text content. TRequestTicket carries it as its Control
	/// field.
	/// </summary>
	public sealed class TControl : BaseXmlMessage, XmlMessage {
		//Refreshable
		public bool Refreshable;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Refreshable", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE)
		};
		public FieldDescriptor[] Fields { get { return fields; } }

		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<String, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

		/// <summary>
		/// This is the only setter here that can succeed. A bool field defaults to false, so an
		/// absent Refreshable reads as false.
		/// </summary>
		public bool setField(String fieldName, bool value) {
			if ("Refreshable".Equals(fieldName)) { Refreshable = value; return true; }
			return false;
		}

		public bool setField(String fieldName, int value) {
			return false;
		}

		/// <summary>
		/// There are no object fields, so this returns false and getObjectField below throws for
		/// every name, Refreshable included.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			return false;
		}

		public bool getBooleanField(String fieldName) {
			if ("Refreshable".Equals(fieldName)) { return Refreshable; }
			throw new ArgumentException();
		}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) { throw new ArgumentException(); }
	}
	#endregion XmlMessage subtype: TControl

	#region XmlMessage subtype: TRequestData
	/// <summary>
	/// Pairs a nested TTicket struct with a TicketVersion string taken from text content.
	/// </summary>
	public sealed class TRequestData : BaseXmlMessage, XmlMessage {
		//Ticket
		public TTicket Ticket;
		//TicketVersion
		public String TicketVersion;

		/// <summary>
		/// Ticket is a struct placed by element name, while TicketVersion is a plain string read
		/// from text.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
		/// The Ticket branch casts to TTicket, so passing a string for Ticket throws
		/// InvalidCastException. TRequestTicketRefresh differs: its Ticket is a plain string.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Ticket".Equals(fieldName)) { Ticket = (TTicket)value; return true; }
			if ("TicketVersion".Equals(fieldName)) { TicketVersion = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException();}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			if ("TicketVersion".Equals(fieldName)) { return TicketVersion; }
			throw new ArgumentException();
		}
	}
	#endregion XmlMessage subtype: TRequestData

	#region XmlMessage subtype: TRequestSave
	/// <summary>
	/// Has the same Ticket and TicketVersion pair as TRequestData, plus two string payloads, Data
	/// and XData, each read from text content.
	/// </summary>
	public sealed class TRequestSave : BaseXmlMessage, XmlMessage {
		//Ticket
		public TTicket Ticket;
		//TicketVersion
		public String TicketVersion;
		//Data
		public String Data;
		//XData
		public String XData;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Data", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("XData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
		/// Each call overwrites the field with that name, so if Data is set twice, only the second
		/// value is kept.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Ticket".Equals(fieldName)) { Ticket = (TTicket)value; return true; }
			if ("TicketVersion".Equals(fieldName)) { TicketVersion = (String)value; return true; }
			if ("Data".Equals(fieldName)) { Data = (String)value; return true; }
			if ("XData".Equals(fieldName)) { XData = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException();}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		public Object getObjectField(String fieldName) {
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			if ("TicketVersion".Equals(fieldName)) { return TicketVersion; }
			if ("Data".Equals(fieldName)) { return Data; }
			if ("XData".Equals(fieldName)) { return XData; }
			throw new ArgumentException();
		}
	}
	#endregion XmlMessage subtype: TRequestSave

	#region XmlMessage subtype: TRequestTicket
	/// <summary>
	/// The two Allowed* fields are string arrays, and TicketData and Control are nested structs.
	/// This is the only type here whose Object setter does more than a plain assignment.
	/// </summary>
	public sealed class TRequestTicket : BaseXmlMessage, XmlMessage {
		//AllowedTicketType
		public String[] AllowedTicketType;
		//AllowedAuthorityIDType
		public String[] AllowedAuthorityIDType;
		//Data
		public String Data;
		//XData
		public String XData;
		//TicketData
		public TTicketData TicketData;
		//Control
		public TControl Control;

		/// <summary>
		/// UM_ARRAY_STRING marks the two Allowed* fields as repeated. Each occurrence reaches
		/// setField as a single String rather than as an array.
		/// </summary>
		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("AllowedTicketType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("AllowedAuthorityIDType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("Data", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("XData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
			new FieldDescriptor("TicketData", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
			new FieldDescriptor("Control", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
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
			// Array fields are not assigned directly. They are passed by ref to the inherited
			// ExtendArray with one incoming String, so the helper can replace the array. The array
			// is null before the first call.
			if ("AllowedTicketType".Equals(fieldName)) { ExtendArray(ref AllowedTicketType, (String)value); return true; }
			if ("AllowedAuthorityIDType".Equals(fieldName)) { ExtendArray(ref AllowedAuthorityIDType, (String)value); return true; }
			if ("Data".Equals(fieldName)) { Data = (String)value; return true; }
			if ("XData".Equals(fieldName)) { XData = (String)value; return true; }
			// Nested values must already be built as TTicketData or TControl objects. Any other
			// type throws InvalidCastException.
			if ("TicketData".Equals(fieldName)) { TicketData = (TTicketData)value; return true; }
			if ("Control".Equals(fieldName)) { Control = (TControl)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException();}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Returns the array fields themselves, so a caller holding the result shares them with
		/// this message.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("AllowedTicketType".Equals(fieldName)) { return AllowedTicketType; }
			if ("AllowedAuthorityIDType".Equals(fieldName)) { return AllowedAuthorityIDType; }
			if ("Data".Equals(fieldName)) { return Data; }
			if ("XData".Equals(fieldName)) { return XData; }
			if ("TicketData".Equals(fieldName)) { return TicketData; }
			if ("Control".Equals(fieldName)) { return Control; }
			throw new ArgumentException();
		}
	}
	#endregion XmlMessage subtype: TRequestTicket

	#region XmlMessage subtype: TRequestTicketRefresh
	/// <summary>
	/// Here Ticket is a String read from text content, not a TTicket struct, so the same field name
	/// has different types in different messages.
	/// </summary>
	public sealed class TRequestTicketRefresh : BaseXmlMessage, XmlMessage {
		//Ticket
		public String Ticket;

		private static readonly FieldDescriptor[] fields = {
			new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
		/// Only "Ticket" is accepted. A non-string value throws InvalidCastException.
		/// </summary>
		public bool setField(String fieldName, Object value) {
			if ("Ticket".Equals(fieldName)) { Ticket = (String)value; return true; }
			return false;
		}

		public bool getBooleanField(String fieldName) { throw new ArgumentException();}

		public int getIntField(String fieldName) { throw new ArgumentException(); }

		public int[] getIntArrayField(String fieldName) { throw new ArgumentException(); }

		/// <summary>
		/// Only "Ticket" resolves. Any other name, including null, throws ArgumentException.
		/// </summary>
		public Object getObjectField(String fieldName) {
			if ("Ticket".Equals(fieldName)) { return Ticket; }
			throw new ArgumentException();
		}
	}
	#endregion XmlMessage subtype: TRequestTicketRefresh
}
