using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Extensions;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Xunit;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The add-gateway wizard's pages in the wizard dialog's view model, stepped with its Next
    /// command on input made here, as the wizard dialog shows them, and the gateway that it makes as
    /// a store takes it.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void AGatewayWizardWalksItsPagesAndRefusesANameInUse()
        {
            var gateway = new ExtendedGatewayDTO { Name = "Gateway", Address = "https://gateway.example.test/", AccessGatewayVersion = AccessGatewayVersion.Version5x, DeploymentType = DeploymentMode.Appliance };
            var general = new GeneralSettingsViewModel(gateway);
            general.GatewayNamesInUse.Add("Branch");
            var appliances = new ClusterNodesViewModel(gateway);
            WizardPageViewModelBase[] pages = { general, appliances, new SilentAuthenticationViewModel(gateway), new SecureTicketAuthorityViewModel(gateway) };
            var wizard = new WizardDialogViewModel(null);
            foreach (WizardPageViewModelBase page in pages)
            {
                wizard.AddPage(new WizardPageBase { DataContext = page });
            }
            wizard.Navigate += (sender, e) => wizard.CurrentWizardPageViewModel = (IWizardViewModel)wizard.WizardPageList[wizard.WizardStep].DataContext;
            wizard.CurrentWizardPageViewModel = general;

            // A classic appliance goes on to its appliances, which it needs one of.
            wizard.NextCommand.Execute(null);
            Assert.Same(appliances, wizard.CurrentWizardPageViewModel);
            appliances.ClusterNodes.Add("appliance.example.test");
            appliances.UpdateIsValidFlags();
            Assert.True(appliances.IsValid);

            // Any other gateway steps over the appliance pages to the ticket authorities.
            gateway.AccessGatewayVersion = AccessGatewayVersion.Version10_0_69_4;
            general.UpdateIsValidFlags();
            Assert.Equal(3, general.WizardPageForwardStepSize);

            // Another gateway's name is refused.
            gateway.Name = "branch";
            general.UpdateIsValidFlags();
            Assert.False(general.IsValid);
            Assert.Equal("Display name already in use.", general.InvalidReason);
        }

        [Fact]
        public void AGatewayGivenToAStoreKeepsItsAddressNotItsIPAddress()
        {
            var gateway = new GatewayDTO { ID = "gw", Name = "Gateway", Address = "https://gateway.example.test/", IPAddress = "10.0.0.1" };

            var converted = StoresNodeExtension.ConvertToStoreFormat(gateway);

            Assert.Equal("https://gateway.example.test/", converted.Address);
        }
    }
}
