/*
 * Shared base for NFuse XML transactions. It takes its connection settings from an MPSService,
 * supplies a version 5.5 marshaller, and forbids sending without an access token. The helpers send
 * a request with the token and check the type of each reply. A reply of the wrong type, with no
 * error response behind it, ends in a bad-syntax WireException. Building credentials can first run
 * capability discovery, which decides whether the service needs SIDs supplied. Error responses are
 * enriched with the MPS error type and value and the restart-desktop hint before shared error
 * handling reports them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;
using com.obrotro.xml.rt;
using com.obrotro.wing.config;
using SupportsSidEnumeration = com.obrotro.authentication.tokens.SIDBasedToken;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    using NFuseProtocolMarshaller = NFuseProtocol.NFuseProtocolMarshaller;

    public abstract class NFuseProtocolTransaction : ParsedTransaction
    {
        /// <summary>
        /// Every connection setting is read from mpsService.ConnectionConfig, so that service, its
        /// config and its address must all be non-null. The service is stored because the
        /// capability and credential helpers below read it.
        /// </summary>
        protected NFuseProtocolTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService.ConnectionConfig.Transport.ToString(), mpsService.ConnectionConfig.Address.Host, mpsService.ConnectionConfig.Address.Port, mpsService.ConnectionConfig.PNPath, mpsService.ConnectionConfig.IntegratedPNPath, mpsService.ConnectionConfig.IntegratedAuthentication, mpsService.ConnectionConfig.Address.Host, mpsService.ConnectionConfig.SSLRelayPort)
        {
            MPSService = mpsService;
        }


       
        /// <summary>
        /// This overload does not set MPSService. The helpers that read it, such as
        /// BuildCredentials and the capability checks, cannot be used on instances built this way.
        /// It sends to NfuseProtocolPath.
        /// </summary>
        protected NFuseProtocolTransaction(IOConfig ioConfig, String transport,
            String obrotroServer, int obrotroServerTcpPort,
            String proxyServer, int proxyServerTcpPort)
            : base(ioConfig, transport, obrotroServer, obrotroServerTcpPort, NfuseProtocolPath, proxyServer, proxyServerTcpPort)
        {
        }


        public static readonly String NfuseProtocolPath = "/scripts/wpnbr.dll";

        /// <summary>
        /// Each call creates a new marshaller built with the NFuseDtd version numbers.
        /// </summary>
        protected override XmlMarshall getProtocolMarshaller()
        {
            return new NFuseProtocolMarshaller(NFuseDtd.currentVersionMajor,NFuseDtd.currentVersionMinor);
        }

        protected MPSService MPSService { get; set; }

        /// <summary>
        /// Does nothing unless integrated authentication is configured. When it is, capability
        /// discovery runs first, and a service without the integrated-authentication capability
        /// causes a CapabilityNotSupported WireException.
        /// </summary>
        internal void CheckIntegratedAuthCapability(AccessToken accessToken)
        {
            var connectionConfig = MPSService.ConnectionConfig;
            if(connectionConfig.IntegratedAuthentication)
            {
                CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig, accessToken);
                if(!MPSService.Capabilities.Contains(MPSServiceCapabilityType.INTEGRATED_AUTHENTICATION))
                {
                    throw new WireException(WireException.ErrorId_CapabilityNotSupported, MPSServiceCapabilityType.INTEGRATED_AUTHENTICATION.ToString());
                }
            }
        }

        /// <summary>
        /// Returns true only for an SIDBasedToken when the service lacks the SID_ENUMERATION
        /// capability. Any other token returns false without running discovery.
        /// </summary>
        protected bool QueryServiceRequiresSids(AccessToken accessToken)
        {
            var sidEnumerationRequired = false;
            var supportsSidEnumeration = accessToken is SupportsSidEnumeration;
            if(supportsSidEnumeration)
            {
                CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig, accessToken);
                sidEnumerationRequired = !MPSService.Capabilities.Contains(MPSServiceCapabilityType.SID_ENUMERATION);
            }
            return sidEnumerationRequired;
        }

        protected NFuseProtocol.TCredentials BuildCredentials(AccessToken accessToken)
        {
            bool integratedAuth = this.MPSService.ConnectionConfig.IntegratedAuthentication;
            // This can trigger capability discovery for SID-based tokens before the credentials
            // are converted.
            bool requireSids = this.QueryServiceRequiresSids(accessToken);

            return AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, integratedAuth, requireSids);
        }

        /// <summary>
        /// Blocks the token-less overload, so every send has a token available for integrated
        /// authentication.
        /// </summary>
        protected override XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request)
        {
            throw new NotSupportedException("NFuse Protocol transactions must use sendAndReceiveXmlMessage(XmlMessage, AccessToken) in order to support integrated authentication to the XML service.");
        }


        protected TResponse SendAndReceiveSingleNFuseMessage<TRequest,TResponse>(TRequest request, AccessToken accessToken) where TRequest : XmlMessage  where TResponse : class, XmlMessage 
        {
            var responses = sendAndReceiveXmlMessage(request,accessToken);
            // A null or empty response array is treated as malformed.
            XmlMessage responseMessage = CollectionUtils.IsNullOrEmpty(responses) ? null : responses[0];
            if (responseMessage == null)
            {
                throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
            }
            var response = responseMessage as TResponse;
            if (response != null)
            {
                return response;
            }
            if (responseMessage is NFuseProtocol.TResponseError)
            {
                // If the error handling returns without throwing, execution falls through to the
                // bad-syntax throw, so callers never receive null.
                handleResponseError(responseMessage);
            }
            throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
        }

        protected List<TResponse> SendAndReceiveMultipleNFuseMessages<TRequest, TResponse>(TRequest request, AccessToken accessToken) where TRequest : XmlMessage where TResponse : class, XmlMessage
        {
            var responses = sendAndReceiveXmlMessage(request, accessToken);
            var responseList = new List<TResponse>();
            // The loop stops at the first null element, so the response array must contain a null
            // after the last message. Each error response is handled where it appears. A message
            // that is neither TResponse nor an error response aborts with bad syntax.
            for (var index = 0; responses[index] != null; index++)
            {
                var xmlMessage = responses[index];
                var response = xmlMessage as TResponse;
                if (response != null)
                {
                    responseList.Add(response);
                }
                else if (xmlMessage is NFuseProtocol.TResponseError)
                {
                    handleResponseError(xmlMessage);
                }
                else
                {
                    throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
                }
            }
            return responseList;
        }


        /// <summary>
        /// Works like the shared error path but attaches the caller's properties to the error info
        /// before ErrorResponsePacket.handleError reports it.
        /// </summary>
        protected void HandleResponseError(XmlMessage response, Dictionary<String, Object> properties)
        {
            var errorInfo = createErrorInfoFromResponse(response);
            errorInfo.Properties = properties;
            ErrorResponsePacket.handleError(errorInfo);
        }

        protected override XmlServiceErrorInfo createErrorInfoFromResponse(XmlMessage response)
        {
            var errorInfo = base.createErrorInfoFromResponse(response);
            // The MPS error and remedy hints are looked up by field name because the base code
            // works with any XmlMessage.
            var mpsError = response.getObjectField(mpsErrorFieldName) as NFuseProtocol.TMPSError;
            if (mpsError != null)
            {
                errorInfo.InternalErrorType = mpsError.type;
                errorInfo.InternalErrorValue = mpsError.MPSError;
            }
            var remedyHint = response.getObjectField(remedyHintFieldName) as string[];
            if (remedyHint != null)
            {
                // Only the restart-desktop hint is recognised. Other hints leave
                // SuggestedResolutions as the base method set it.
                if (remedyHint.Any(hint => hint.Equals(NFuseDtd.RemedyHint_restart_desktop)))
                {
                    errorInfo.SuggestedResolutions = new[] {ErrorResolution.RESTART_DESKTOP};
                }
            }
            return errorInfo;
        }

        /// <summary>
        /// These must match the field names the marshaller exposes for TMPSError and the
        /// remedy-hint array. A mismatch silently loses that detail.
        /// </summary>
        private const string mpsErrorFieldName = "MPSError";
        private const string remedyHintFieldName = "RemedyHint";
    }
}
