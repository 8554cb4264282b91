/*
 * Base for machine control protocol transactions. Its constructor takes the server, port,
 * transport, relay port and integrated-authentication flag from an MPSService's connection
 * configuration. It supplies the protocol marshaller and blocks the send overload that lacks an
 * access token. It also adds the protocol's own error value to the error info built from a failed
 * reply.
 */
using System;
using com.obrotro.xml.rt;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.authentication.tokens;

namespace com.obrotro.wing.core.xmlclient.transactions.machinecontrol {
    public abstract class MachineControlProtocolTransaction : ParsedTransaction {

        protected static readonly String EXTENSION_NAME = "ctxmcp.dll";
        /// <summary>
        /// Used as the plain service path. The integrated path below differs only in its extra
        /// CtxIntegrated folder.
        /// </summary>
        protected static readonly String EXTENSION_PATH = "/scripts/" + EXTENSION_NAME;
        protected static readonly String INTEGRATED_EXTENSION_PATH = "/scripts/CtxIntegrated/" + EXTENSION_NAME;

        private const String ERROR_VALUE = "ErrorValue";

        /// <summary>
        /// The service host is passed as both the target server and the ssl relay server, with
        /// SSLRelayPort as the relay port.
        /// </summary>
        protected MachineControlProtocolTransaction (IOConfig ioConfig, com.obrotro.wing.core.mpssource.MPSService mpsService) :
            base( ioConfig, mpsService.ConnectionConfig.Transport.ToString(), mpsService.ConnectionConfig.Address.Host, mpsService.ConnectionConfig.Address.Port,
                EXTENSION_PATH, INTEGRATED_EXTENSION_PATH, mpsService.ConnectionConfig.IntegratedAuthentication,
                mpsService.ConnectionConfig.Address.Host, mpsService.ConnectionConfig.SSLRelayPort) {
            MPSService = mpsService;
        }

        protected override XmlMarshall getProtocolMarshaller () {
            return new MachineControlProtocol.MachineControlProtocolMarshaller(MachineControlDtd.currentVersionMajor, 
                                                                               MachineControlDtd.currentVersionMinor);
        }
        protected com.obrotro.wing.core.mpssource.MPSService MPSService { get; private set; }
        
        /// <summary>
        /// Always throws, so every send in this hierarchy must go through the overload that takes
        /// an AccessToken.
        /// </summary>
        protected override XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request) {
            throw new NotSupportedException("Machine Control Protocol transactions must use " +
                "sendAndReceiveXmlMessage(XmlMessage, AccessToken) in order to support integrated authentication to the " +
                "XML service.");
        }

        protected override XmlServiceErrorInfo createErrorInfoFromResponse(XmlMessage response) {
            XmlServiceErrorInfo errorInfo = base.createErrorInfoFromResponse(response);
            // The base error info is returned unchanged unless the reply's ErrorValue field holds
            // a TErrorValue. In that case its type and value are copied into the internal error
            // fields.
            Object errorValue = response.getObjectField(ERROR_VALUE);
            if (errorValue is MachineControlProtocol.TErrorValue) {
                
                MachineControlProtocol.TErrorValue errorInfoValue = (MachineControlProtocol.TErrorValue)errorValue;
                errorInfo.InternalErrorType = errorInfoValue.type;
                errorInfo.InternalErrorValue = errorInfoValue.ErrorValue;
            }
            return errorInfo;
        }       
    }
}
