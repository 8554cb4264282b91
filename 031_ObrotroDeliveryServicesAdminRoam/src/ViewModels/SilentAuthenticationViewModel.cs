/*
 * Gives the silent authentication page its own copy of the gateway's silent authentication URLs,
 * taken when the page is constructed. The view binds to the collection and to the selected entry.
 * Edits reach the gateway only when the owner copies them back, as
 * ManageSilentAuthenticationViewModel.SaveChangesInternal does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels
{
    /// <summary>
    /// The add-gateway wizard's silent authentication page: the servers that a classic appliance calls back for silent authentication.
    /// </summary>
    public class SilentAuthenticationViewModel : WizardPageViewModelBase
    {
        private string selectedSilentAuthenticationUrl;

        public SilentAuthenticationViewModel(ExtendedGatewayDTO gatewayDTO)
        {
            if (gatewayDTO == null)
            {
                throw new ArgumentNullException("gatewayDTO");
            }
            // A null list becomes an empty collection.
            SilentAuthenticationUrls = new ObservableCollection<string>(gatewayDTO.SilentAuthenticationURLs ?? new List<string>());
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageSilentAuthentication_DisplayName; }
        }

        public ObservableCollection<string> SilentAuthenticationUrls { get; private set; }

        public string SelectedSilentAuthenticationUrl
        {
            get { return selectedSilentAuthenticationUrl; }
            set
            {
                // Only a real change raises PropertyChanged.
                if (selectedSilentAuthenticationUrl != value)
                {
                    selectedSilentAuthenticationUrl = value;
                    OnPropertyChanged("SelectedSilentAuthenticationUrl");
                }
            }
        }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // The page is always valid, so an empty server list can be saved.
            IsValid = true;
        }
    }
}
