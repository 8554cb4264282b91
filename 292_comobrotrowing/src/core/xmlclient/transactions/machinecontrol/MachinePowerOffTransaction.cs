/*
 * Asks the machine-control service to power off one named machine and turns the reply into either
 * a silent success or a raised error. Callers must set the machine name, client details and access
 * conditions before the transaction runs. TransactImpl then builds the request, sends it with the
 * access token, and checks only the first response. The token is required at construction because
 * it supplies the credentials and also the user shown in some error messages.
 */
using System;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions.machinecontrol
{
    using TRequestPowerOffMachine = MachineControlProtocol.TRequestPowerOffMachine;

    public class MachinePowerOffTransaction : MachineControlProtocolTransaction, AccessConditionTransaction
    {
        private readonly AccessToken accessToken;

        public MachinePowerOffTransaction(IOConfig ioConfig, AccessToken accessToken, com.obrotro.wing.core.mpssource.MPSService mpsService) : base(ioConfig, mpsService)
        {
            // The token is dereferenced when the request is built and when errors are reported, so
            // a null token is refused here rather than failing later.
            if (accessToken == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
            this.accessToken = accessToken;
        }

        /// <summary>
        /// Can be set from outside but not read back. It is used only for the text of timed-out or
        /// maintenance errors, and MachineName is used when it is null.
        /// </summary>
        public string DesktopDisplayName { private get; set; }

        public string ClientName { private get; set; }

        public string ClientAddress { private get; set; }

        public string ClientAddressType { private get; set; }

        public string MachineName { private get; set; }

        public AccessConditions AccessConditions { protected get; set; }

        public override void TransactImpl()
        {
            TRequestPowerOffMachine request = BuildRequest();
            var responses = sendAndReceiveXmlMessage(request, accessToken);
            // Any responses after the first are ignored.
            ProcessResponseMessage(responses[0]);
        }

        private TRequestPowerOffMachine BuildRequest()
        {
            bool integratedAuth = MPSService.ConnectionConfig.IntegratedAuthentication;
            
            var machineControlRequest = new TRequestPowerOffMachine
            {
                Credentials = AccessTokenConverter.accessTokenToMachineControlCredentials(accessToken, integratedAuth,true),
                SessionContext = AccessConditionsConverter.accessConditionsToMachineControlSessionContext(AccessConditions),
                MachineName = MachineName,
                ClientName = ClientName
            };

            // The client address is sent only when both the address and its type are set. Setting
            // only one of them drops both.
            if (ClientAddress != null && ClientAddressType != null)
            {
                machineControlRequest.ClientAddress = new MachineControlProtocol.TClientAddress{addresstype = ClientAddressType, ClientAddress=ClientAddress};
            }

            return machineControlRequest;
        }

        private void ProcessResponseMessage(com.obrotro.xml.rt.XmlMessage xmlResponse)
        {
            var response = xmlResponse as MachineControlProtocol.TResponsePowerOffMachine;
            if (response != null)
            {
                String[] encodedParams = null;
                if (response.ErrorId != null)
                {
                    // Only the timed-out and maintenance-mode errors get message parameters: the
                    // user identity and the desktop name, for example the user plus
                    // DesktopDisplayName, or MachineName when no display name is set. Every other
                    // error id passes null parameters.
                    if (response.ErrorId.Equals(MachineControlDtd.ErrorId_timed_out) || response.ErrorId.Equals(MachineControlDtd.ErrorId_in_maintenance_mode))
                    {
                        var desktopName = DesktopDisplayName ?? MachineName;
                        encodedParams = new[] { accessToken.UserIdentity, desktopName };
                    }
                    handleResponseError(xmlResponse, encodedParams);
                }
                else if (response.ErrorValue != null)
                {
                    // No error id but an error value still counts as a failure. A power-off
                    // response with neither is treated as success and the method returns normally.
                    handleResponseError(xmlResponse);
                }
            }
            else if (xmlResponse is MachineControlProtocol.TResponseError)
            {
                handleResponseError(xmlResponse);
            }
            else
            {
                // Any reply that is neither a power-off response nor a generic error response is
                // treated as malformed protocol.
                throw new WireException(WireException.ErrorId_BadCharlotteSyntax);
            }

        }
    }
}
