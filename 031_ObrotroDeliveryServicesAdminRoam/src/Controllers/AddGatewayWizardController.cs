/*
 * Builds the add-gateway wizard on the pluggable wizard base. The constructor wraps a new
 * ExtendedGatewayDTO in one AddGatewayWizardViewModel, and every override hands the base a page or
 * view model taken from it. The content pages are general settings, cluster nodes, silent
 * authentication and secure ticket authority. No review settings view model is supplied, and a
 * summary is supplied only when the wizard is shown from a node.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Views;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Controllers
{
    public class AddGatewayWizardController : PluggableWizardControllerBase
    {
        /// <summary>
        /// Fixed at construction; decides whether GetPluggableSummaryViewModel returns a summary or
        /// null.
        /// </summary>
        private readonly bool shownFromNode;

        public AddGatewayWizardController(bool shownFromNode)
        {
            // ViewModel is set here so the AddGatewayWizardViewModel cast is non-null when the
            // overrides read it.
            ViewModel = new AddGatewayWizardViewModel(new ExtendedGatewayDTO());
            this.shownFromNode = shownFromNode;
        }

        public AddGatewayWizardViewModel AddGatewayWizardViewModel
        {
            get { return ViewModel as AddGatewayWizardViewModel; }
        }

        protected override void InitializePluggableController()
        {
        }

        protected override void InitializePluggableWizard()
        {
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            // Each page gets its own child view model from the one wizard view model, in the order
            // listed.
            IList<WizardPageBase> pages = new List<WizardPageBase>()
                                              {
                                                  new GeneralSettings(AddGatewayWizardViewModel.GeneralSetingsVM),
                                                  new ClusterNodes(AddGatewayWizardViewModel.ClusterNodesVM),
                                                  new SilentAuthentication(AddGatewayWizardViewModel.SilentAuthenticationVM),
                                                  new SecureTicketAuthority(AddGatewayWizardViewModel.SecureTicketAuthorityVM)
                                              };
            return pages;
        }

        protected override ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return null;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            return AddGatewayWizardViewModel.Creating;
        }

        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            // Opened elsewhere, the base gets null and so has no summary view model.
            if (!shownFromNode)
            {
                return null;
            }
            return AddGatewayWizardViewModel.Summary;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return AddGatewayWizardViewModel.Error;
        }
    }
}
