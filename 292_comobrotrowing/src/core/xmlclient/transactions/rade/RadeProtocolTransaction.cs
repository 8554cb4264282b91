#region

using com.obrotro.wing.core.mpssource;
using com.obrotro.xml.rt;

#endregion

namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
	/// <summary>
	///   Basic Rade Protocol transaction handler.
	/// </summary>
	public abstract class RadeProtocolTransaction : ParsedTransaction
	{
		/// <summary>
		/// The default Url path to Obrotro Presstation Server's NFUSE CGI.
		/// </summary>
		public static readonly string RadeProtocolPath = @"/scripts/radexml.dll";

		/// <summary>
		///   Constructor.
		/// </summary>
		/// <param name="ioConfig"> Transaction configuration. </param>
		/// <param name="mpsService"> MPS configuration </param>
		protected RadeProtocolTransaction(IOConfig ioConfig, MPSService mpsService) :
			base(ioConfig, mpsService.ConnectionConfig.Transport.ToString(), mpsService.ConnectionConfig.Address.Host,
             mpsService.ConnectionConfig.Address.Port, RadeProtocolPath, mpsService.ConnectionConfig.Address.Host, mpsService.ConnectionConfig.SSLRelayPort)		     
		{
		}

		/// <summary>
		///   Constructor.
		/// </summary>
		/// <param name="ioConfig"> Transaction configuration. </param>
		/// <param name="obrotroServer"> </param>
		/// <param name="obrotroServerTcpPort"> </param>
		/// <param name="proxyServer"> </param>
		/// <param name="proxyServerTcpPort"> </param>
		/// <param name="transport"> The transport that the transaction should use </param>
		protected RadeProtocolTransaction(IOConfig ioConfig, string transport, string obrotroServer, int obrotroServerTcpPort, string proxyServer, int proxyServerTcpPort) :
			base(ioConfig, transport, obrotroServer, obrotroServerTcpPort, RadeProtocolPath, proxyServer, proxyServerTcpPort)
		{
		}

		/// <summary>
		///   Return a non-configured protocol marshaller.
		/// </summary>
		/// <returns> The non-configured protocol marshaller </returns>
		protected override XmlMarshall getProtocolMarshaller()
		{
			// The marshaller is built with the version held in RadeDtd, so changing those
			// constants changes the version this transaction speaks.
			return new RadeProtocol.RadeProtocolMarshaller(RadeDtd.currentRadeVersionMajor,
			    RadeDtd.currentRadeVersionMinor);
		}
	}
}
