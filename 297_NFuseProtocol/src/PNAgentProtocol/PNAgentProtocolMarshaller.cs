using System;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
	/// <summary>
	/// Marshaller for the PNAgentProtocol document (a PNAgent client's launch request): its DTD name, its root name
	/// and every element name that is a message type of this namespace.
	/// </summary>
	public sealed class PNAgentProtocolMarshaller : XmlMarshall {
		private static readonly String DTD = "PNAgent.dtd";
		private static readonly String DocumentName = "PNAgentProtocol";
		private static readonly String[] XmlTag = { "ClientCookie", "Credentials", "Domain", "PNAgentResourceRequest", "Password" };
		public PNAgentProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) {}
		public PNAgentProtocolMarshaller() {}
		public override String getDTDName() { return DTD; }
		public override String getDocumentName() { return DocumentName; }
		public override String[] getXmlTags() { return XmlTag; }
	}
}
