/*
 * View model for a wizard page that picks an IIS web site and a base server address. The
 * constructor resolves two services from the container and loads the sites. Selecting the first
 * site fills both the suggested and the server address from the utilities service. The user may
 * then edit ServerAddress. UpdateIsValidFlags checks ServerAddress against SuggestedAddress with a
 * URL validator that requires an empty path, then sets IsValid and, on failure, InvalidReason.
 */
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Common.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Microsoft.Practices.Composite;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models
{
    public class FTUWizardPageViewModel : WizardPageViewModelBase, IServerAddressControlViewModel
    {
        private string serverAddress;
        private string suggestedAddress;
        private IISSite selectedIISSite;
        private bool doMultipleSitesExist;
        private readonly ObservableCollection<IISSite> iisSites = new ObservableCollection<IISSite>();

        public FTUWizardPageViewModel()
        {
            Logger.TraceInfo("Initializing FTUWizardPageViewModel.");
            Utils = IoC.Resolve<IUtilitiesBL>();
            IiisBL = IoC.Resolve<IiisBL>();
            // Must run after both services are resolved, because loading sites and the
            // SelectedIISSite setter call them.
            SetIISWebSites();
        }

        private IiisBL IiisBL { get; set; }

        private IUtilitiesBL Utils { get; set; }

        public IISSite SelectedIISSite
        {
            get
            {
                return selectedIISSite;
            }

            set
            {
                if (selectedIISSite != value)
                {
                    selectedIISSite = value;
                    // A new selection replaces any address the user typed with this site's
                    // suggested URI. Both addresses are set together, so validation compares
                    // against the current site.
                    var siteUrl = Utils.GetSuggestedBaseHostUri(selectedIISSite.Id);
                    ServerAddress = SuggestedAddress = siteUrl;
                    OnPropertyChanged("SelectedIISSite");
                }
            }
        }

        public bool DoMultipleSitesExist
        {
            get { return doMultipleSitesExist; }
            set
            {
                Logger.TraceInfo(string.Format("Multiple sites exist: {0}", value));
                doMultipleSitesExist = value;
                OnPropertyChanged("DoMultipleSitesExist");
            }
        }

        public ObservableCollection<IISSite> AvailableIISWebSites
        {
            get
            {
                return iisSites;
            }
        }

        public string SuggestedAddress
        {
            get
            {
                return suggestedAddress;
            }

            set
            {
                // Raises no change notification; the value is only read as the validator's initial
                // URL.
                suggestedAddress = value != null ? value.Trim() : null;
            }
        }

        public string ServerAddress
        {
            get
            {
                return serverAddress;
            }

            set
            {
                if (string.IsNullOrEmpty(serverAddress) || !serverAddress.Equals(value, StringComparison.CurrentCulture))
                {
                    serverAddress = value != null ? value.Trim() : null;
                    OnPropertyChanged("ServerAddress");
                }
            }
        }

        public override string DisplayName
        {
            get { return Resources.WizardPageNewDeployment_DisplayName; }
        }

        public override void OnShow()
        {
        }

        private void SetIISWebSites()
        {
            iisSites.Clear();

            iisSites.AddRange(IiisBL.GetWebSites());
            // True only for two or more sites; a single site gives false.
            DoMultipleSitesExist = iisSites.Count > 1;

            // With no sites nothing is selected, so both addresses stay null.
            if (iisSites.Count > 0)
            {
                SelectedIISSite = iisSites[0];
            }
        }
        public override void UpdateIsValidFlags()
        {
            var urlValidator = new UrlValidator { ForceEmptyPath = true, InitialUrl = SuggestedAddress };
            UrlValidationResult urlValid = urlValidator.Validate(ServerAddress);
            Logger.TraceInfo(string.Format("BaseHostUrl Validated: Result: {0}", urlValid.InvalidReason));

            // Only the Valid result counts as valid. InvalidReason is set only on failure and is
            // otherwise left as it was.
            IsValid = urlValid == UrlValidationResult.Valid;

            if (!IsValid)
            {
                InvalidReason = Resources.BaseURL_Prompt_Error;
            }
        }
    }
}
