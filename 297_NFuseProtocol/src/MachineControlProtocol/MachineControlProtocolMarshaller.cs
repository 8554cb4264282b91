using System;
using com.obrotro.xml.rt;

namespace MachineControlProtocol
{
	/// <summary>
	/// Marshaller for the MachineControlProtocol document: its DTD name, its root name and every element name that
	/// is a message type of this namespace.
	/// </summary>
	public sealed class MachineControlProtocolMarshaller : XmlMarshall {
		private static readonly String DTD = "MachineControl.dtd";
		private static readonly String DocumentName = "MachineControlProtocol";
		private static readonly String[] XmlTag = { "ClientAddress", "Credentials", "Domain", "ErrorValue", "ID", "Password", "RequestPowerOffMachine", "ResponseError", "ResponsePowerOffMachine", "SessionContext", "SessionContextEntry" };
		public MachineControlProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) {}
		public MachineControlProtocolMarshaller() {}
		public override String getDTDName() { return DTD; }
		public override String getDocumentName() { return DocumentName; }
		public override String[] getXmlTags() { return XmlTag; }
	}
}
