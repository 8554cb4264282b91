/*
 * Runs the final creation step of the add-gateway wizard on a background thread. It folds the
 * values gathered by the cluster-node, silent-authentication and ticket-authority pages into the
 * shared gateway DTO. It then hands the DTO to the roaming business layer, choosing the add call
 * by gateway version. On success it records the gateway name and signals completion; on any
 * exception it logs the failure and reports a wizard error with a fixed resource message.
 */
using System;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    public class AddGatewayWizardCreatingViewModel : CreatingViewModel
    {
        /// <summary>
        /// The DTO is changed in place: lists are appended to or cleared and fields are
        /// overwritten, so the caller's instance holds the final values after creation.
        /// </summary>
        private readonly ExtendedGatewayDTO gatewayDTO;
        
        private readonly ClusterNodesViewModel clusterNodesViewModel;

        private readonly SilentAuthenticationViewModel silentAuthVM;

        private readonly SecureTicketAuthorityViewModel secureTicketAuthorityViewModel;

        public AddGatewayWizardCreatingViewModel(ExtendedGatewayDTO gatewayDTO, ClusterNodesViewModel clusterNodesViewModel, SilentAuthenticationViewModel silentAuthVM, SecureTicketAuthorityViewModel secureTicketAuthorityViewModel, ErrorViewModel errViewModel)
        {
            this.gatewayDTO = gatewayDTO;
            this.clusterNodesViewModel = clusterNodesViewModel;
            this.silentAuthVM = silentAuthVM;
            this.secureTicketAuthorityViewModel = secureTicketAuthorityViewModel;
            
            ProgressText = Resources.WizardPageCreating_Adding_Gateway_Server;
        }

        /// <summary>
        /// Creation runs on a separate thread, so OnShow returns at once and the outcome arrives
        /// only through RaiseCompleted or RaiseError, raised on that worker thread.
        /// </summary>
        public override void OnShow()
        {
            var tc = new System.Threading.ThreadStart(CreateGateway);
            var t = new System.Threading.Thread(tc) { Name = "Create Gateway" };
            t.Start();
        }

        private void CreateGateway()
        {
            try
            {
                Logger.TraceInfo("Inside AddGatewayWizardCreatingViewModel CreateGateway");

                var roamingBL = IoC.Resolve<IRoamingBL>();

                Logger.TraceInfo("add new gateway");

                // Only a 5.x gateway deployed as an appliance keeps cluster nodes and
                // silent-authentication URLs, and its callback URL is set to null. Any other
                // combination empties both lists so that entries left on those pages are not
                // submitted.
                if (gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version5x
                    && gatewayDTO.DeploymentType == DeploymentMode.Appliance)
                {
                    // AddRange appends to what the list already holds and throws
                    // NullReferenceException if the list is null; the catch below then reports
                    // that as a creation error.
                    gatewayDTO.ClusterNodes.AddRange(clusterNodesViewModel.ClusterNodes);
                    gatewayDTO.CallbackURL = null;                                 

                    gatewayDTO.SilentAuthenticationURLs.AddRange(silentAuthVM.SilentAuthenticationUrls);
                }
                else
                {
                    if (gatewayDTO.SilentAuthenticationURLs != null)
                    {
                        gatewayDTO.SilentAuthenticationURLs.Clear();
                    }

                    if (gatewayDTO.ClusterNodes != null)
                    {
                        gatewayDTO.ClusterNodes.Clear();
                    }
                }

                // Ticket-authority URLs and the two session flags are copied for every version,
                // not only in the appliance branch.
                gatewayDTO.SecureTicketAuthorityURLs.AddRange(secureTicketAuthorityViewModel.SecureTicketAuthorityUrls);
                gatewayDTO.SessionReliability = secureTicketAuthorityViewModel.SessionReliability;
                gatewayDTO.RequestTicketTwoSTA = secureTicketAuthorityViewModel.RequestTicketTwoSTA;                      
               
                // A 5.x gateway always gets Domain logon and no smart-card fallback, whatever the
                // pages set.
                if (gatewayDTO.AccessGatewayVersion == AccessGatewayVersion.Version5x)
                {
                    gatewayDTO.Logon = LogonType.Domain;
                    gatewayDTO.SmartCardFallback = LogonType.None;
                }

                // A version that matches no case makes no add call, but execution still reaches
                // the success path below.
                switch (gatewayDTO.AccessGatewayVersion)
                {
                    case AccessGatewayVersion.Version5x:
                        roamingBL.AddV5Gateway(gatewayDTO);
                        break;

                    case AccessGatewayVersion.Version9x:
                        roamingBL.AddV9Gateway(gatewayDTO);
                        break;

                    case AccessGatewayVersion.Version10_0_69_4:
                        roamingBL.AddV10Gateway(gatewayDTO);
                        break;
                }


                CreatedServiceName = gatewayDTO.Name;
                Logger.TraceInfo("Gateway '{0}' is created", CreatedServiceName);
                RaiseCompleted();
            }

            catch (Exception ex)
            {
                // Any failure, from resolving the business layer to the add call, is reported with
                // this fixed resource text rather than ex.Message; the exception itself goes only
                // to the log.
                string message = Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties.Resources.Error_AddGatewayWizard_ErrorCreatingGateway;
                Logger.LogException(ex, message);
                RaiseError(new WizardErrorEventArgs(message));
            }
        }

    }
}
