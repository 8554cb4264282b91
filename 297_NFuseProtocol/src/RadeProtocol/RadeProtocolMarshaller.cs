using System;
using com.obrotro.xml.rt;

namespace RadeProtocol
{
	/// <summary>
	/// Marshaller for the RadeProtocol document: its DTD name, its root name and every element name that
	/// is a message type of this namespace.
	/// </summary>
	public sealed class RadeProtocolMarshaller : XmlMarshall {
		private static readonly String DTD = "Rade.dtd";
		private static readonly String DocumentName = "RadeProtocol";
		private static readonly String[] XmlTag = { "AppInfo", "Domain", "RequestAppClosed", "RequestAppStartFailed", "RequestAppStarted", "RequestKeepAlive", "RequestLicense", "RequestNewHost", "RequestPreLaunchError", "RequestRenewLicense", "RequestResetSession", "ResponseAppClosed", "ResponseAppStartFailed", "ResponseAppStarted", "ResponseError", "ResponseKeepAlive", "ResponseLicense", "ResponseNewHost", "ResponsePreLaunchError", "ResponseRenewLicense", "ResponseResetSession", "ServerAddress", "UserId" };
		public RadeProtocolMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor) {}
		public RadeProtocolMarshaller() {}
		public override String getDTDName() { return DTD; }
		public override String getDocumentName() { return DocumentName; }
		public override String[] getXmlTags() { return XmlTag; }
	}
}
