/*
 * Builds the closing summary page of the add-gateway wizard from the added gateway's name. Each
 * time the page is shown it clears and rebuilds a title and two follow-up bullet items. The first
 * bullet carries a command that publishes a beacon-configuration event through the event
 * aggregator. The second bullet is text and description only. A failure while publishing is logged
 * and swallowed, so the page stays usable.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    public class AddGatewayWizardSummaryViewModel : SummaryViewModelBase
    {
        internal AddGatewayWizardSummaryViewModel(ExtendedGatewayDTO gateway)
        {
            // The same DTO the creating step filled in, so Name is read after creation has run.
            GateWay = gateway;
        }
        public ExtendedGatewayDTO GateWay { get; private set; }

        public override void OnShow()
        {
            PopulateViewModelData();
        }

        private void PopulateViewModelData()
        {
            // Clear bullet items since we can be navigated to this summary page several times and 
            // don't want to have multiple set of same bullets
            BulletItems.Clear();

            // The gateway name fills the resource format string, for example a gateway named
            // "Main" yields the title with "Main" substituted for its placeholder.
            Title = string.Format(Resources.WizardPageSummary_GatewayAdded, GateWay.Name);
            
            // The command ignores its parameter; clicking this bullet only publishes the beacon
            // event.
            BulletItems.Add(new BulletItemViewModel(
                                Resources.WizardPageSummary_AddBeaconPoints,
                                new DelegateCommand<object>(_ => RaiseManageBeaconsEvent())){Description = Resources.WizardPageSummary_BeaconsAreRequiredBecause});

            // Built without a command, so this bullet offers guidance but triggers no action.
            BulletItems.Add(new BulletItemViewModel(Resources.WizardPageSummary_AssignGatewayToStores)
            {Description = Resources.WizardPageSummary_SelectStores});
        }

        private void RaiseManageBeaconsEvent()
        {
            Logger.TraceInfo("AddGatewayWizardSummaryViewModel.RaiseManageBeaconsEvent");
            try
            {
                var aggregator = IoC.Resolve<IEventAggregator>();
                // The event carries "Gateways" as its first argument and null as its second;
                // whichever subscribers the aggregator holds handle the rest.
                aggregator.GetEvent<ConfigureBeaconsEvent>().Publish(new ServiceEventArgs("Gateways", null));
            }
            catch (Exception ex)
            {
                // Errors are traced with their message and also logged in full, then not rethrown,
                // so a failed publish leaves the summary page open.
                Logger.TraceInfo("AddGatewayWizardSummaryViewModel.RaiseManageBeaconsEvent: Exception - {0}", ex.Message);
                Logger.LogException(ex, Resources.WizardPageSummary_ManageBeaconsError);
            }
        }
    }
}
