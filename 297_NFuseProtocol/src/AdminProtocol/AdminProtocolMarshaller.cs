using System;
using com.obrotro.xml.rt;

namespace AdminProtocol
{
	/// <summary>
	/// Marshaller for the AdminProtocol document: its DTD name, its root name and every element name that
	/// is a message type of this namespace.
	/// </summary>
	public sealed class AdminProtocolMarshaller : XmlMarshall {
		private static readonly String DTD = "Admin.dtd";
		private static readonly String DocumentName = "AdminProtocol";
		private static readonly String[] XmlTag = { "Domain", "Hash", "RequestChangePassword", "ResponseChangePassword", "ResponseError" };
		public AdminProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) {}
		public AdminProtocolMarshaller() {}
		public override String getDTDName() { return DTD; }
		public override String getDocumentName() { return DocumentName; }
		public override String[] getXmlTags() { return XmlTag; }
	}
}
