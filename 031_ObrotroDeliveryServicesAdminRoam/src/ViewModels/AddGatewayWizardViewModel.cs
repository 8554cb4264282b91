/*
 * Assembles the add-gateway wizard by handing one ExtendedGatewayDTO to every page view model, so
 * edits made on any page land in the same object. The creating step later completes and submits
 * that object, and the summary page reads its name. The general-settings page also receives the
 * names of gateways that already exist. A second class backs a delete-confirmation message box
 * with an observable list of strings.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using System.Collections.ObjectModel;


namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    public class AddGatewayWizardViewModel: WizardViewModelBase
    {
        #region Properties
        
        public GeneralSettingsViewModel GeneralSetingsVM
        {
            get; private set;         
        }


        public SilentAuthenticationViewModel SilentAuthenticationVM
        {
            get; private set;          
        }


        public SecureTicketAuthorityViewModel SecureTicketAuthorityVM
        {
            get; private set;
        }


        public ClusterNodesViewModel ClusterNodesVM
        {
            get; private set;
        }
        
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters: the four page view models must exist before the creating step is built,
        /// because it takes the cluster, silent-authentication and ticket-authority pages as
        /// arguments and reads their values when it runs.
        /// </summary>
        public AddGatewayWizardViewModel(ExtendedGatewayDTO gatewayDTO)
        {          
            // Create the wizard pages                  
            GeneralSetingsVM = new GeneralSettingsViewModel(gatewayDTO);

            var roamingBL = IoC.Resolve<IRoamingBL>();

            List<GatewayDTO> gateways = roamingBL.GetGateways();

            // If GetGateways returns null, GatewayNamesInUse keeps whatever default the
            // general-settings page gives it.
            if (gateways != null)
            {
                // ToList takes a snapshot of names at construction, for example gateways "A" and
                // "B" give ["A", "B"]; gateways added after the wizard opens are not in it.
                GeneralSetingsVM.GatewayNamesInUse = gateways.Select(elem => elem.Name).ToList();
            }            

            SilentAuthenticationVM = new SilentAuthenticationViewModel(gatewayDTO);

            SecureTicketAuthorityVM = new SecureTicketAuthorityViewModel(gatewayDTO);

            this.ClusterNodesVM = new ClusterNodesViewModel(gatewayDTO);

            // Create ErrorViewModel and CreatingViewModel
            Error = new ErrorViewModel();
            // The creating step and Error share one ErrorViewModel instance.
            Creating = new AddGatewayWizardCreatingViewModel(gatewayDTO, ClusterNodesVM, SilentAuthenticationVM, SecureTicketAuthorityVM, Error);
                        
            // Create SummaryViewModel
            Summary = new AddGatewayWizardSummaryViewModel(gatewayDTO);
        }                 
        #endregion

    }  
   
    public class ConfirmDeleteGatewayViewModel : CustomMessageBoxViewModel
    {
        #region Constructor

        public ConfirmDeleteGatewayViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // The list starts empty rather than null, and its public setter lets callers replace
            // it.
            this.ServiceUseList = new ObservableCollection<string>();

        }

        protected override void SaveChangesInternal()
        {
        }
       #endregion

       #region Properties

        public ObservableCollection<string> ServiceUseList { get; set; }
       #endregion


    }
}
