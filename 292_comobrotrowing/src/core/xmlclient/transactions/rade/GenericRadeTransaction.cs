#region

using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.xml.rt;

#endregion

namespace com.obrotro.wing.core.xmlclient.transactions.rade
{
	/// <summary>
	///   Rade protocol parser for Generic Request/responses that are not specialized via partial classes.
	/// </summary>
	public class GenericRadeTransaction : RadeProtocolTransaction
	{
        /// <summary>
        /// The request is fixed at construction, so each instance sends one message; the reply is
        /// kept in radeResponse.
        /// </summary>
        private readonly XmlMessage radeRequest;
        private XmlMessage radeResponse;

		/// <summary>
		///   Constructor.
		/// </summary>
		/// <param name="ioConfig"> Transaction configuration. </param>
		/// <param name="mpsService"> MPS configuration </param>
		/// <param name="radeRequest"> The Generic Request Xmlmessage </param>
		public GenericRadeTransaction(
			IOConfig ioConfig,
			MPSService mpsService, 
			XmlMessage radeRequest) : base(ioConfig, mpsService)
		{
			this.radeRequest = radeRequest;
		}

		/// <summary>
		///   Retrieve the response
		/// </summary>
		/// <returns> The XmlMessage representation of the response </returns>
		public XmlMessage getResponseMessage()
		{
			// This is null until TransactImpl has finished successfully.
			return this.radeResponse;
		}

		/// <summary>
		///   Override for actual transaction method.
		///   This method should perform the actual work that the transaction was designed to do.
		/// </summary>
		public override void TransactImpl()
		{           
			// Only the first returned message is used; a null first message counts as a malformed
			// reply.
			XmlMessage[] ms = sendAndReceiveXmlMessage(this.radeRequest);
			if (ms[0] == null)
			{
				throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
			}

			this.radeResponse = ms[0];
		}
    }
}
