/*
 * Holds the server address entered in the change-hostname dialog and checks it with UrlValidator.
 * The address reaches it through the IServerAddressControlViewModel members, where it is trimmed
 * on set. ValidateInternal then judges it against SuggestedAddress as the initial URL and fills
 * IsValid and InvalidReason for the base dialog.
 */
#region Using Directives

using System;

using Obrotro.DeliveryServices.Admin.Common.Controls;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.ChangeHostname
{
    /// <summary>
    ///   Model to be used for change hostname dialog
    /// </summary>
    public class ChangeHostnameViewModel : DialogViewModelBase, IServerAddressControlViewModel
    {
        private string serverAddress;

        public ChangeHostnameViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
        }

        protected override void SaveChangesInternal()
        {
        }

        #region Implementation of IServerAddressControlViewModel

        public bool DoMultipleSitesExist
        {
            get
            {
                // Always false, whatever SelectedIISSite holds.
                return false;
            }
        }

        public string SuggestedAddress { get; set; }

        public string ServerAddress
        {
            get
            {
                return serverAddress;
            }
            set
            {
                // The trimmed value is stored when nothing is stored yet, or when the incoming
                // text differs under a current-culture comparison. The comparison uses the
                // untrimmed input: with "a.com" stored, setting " a.com " counts as different and
                // stores "a.com" again, while setting "a.com" leaves the field untouched.
                if (string.IsNullOrEmpty(serverAddress) || !serverAddress.Equals(value, StringComparison.CurrentCulture))
                {
                    // A null value is stored as null rather than trimmed.
                    serverAddress = value != null ? value.Trim() : null;
                }
            }
        }

        public IISSite SelectedIISSite { get; set; }

        #endregion Implementation of IServerAddressControlViewModel

        protected override void ValidateInternal()
        {
            var validator = new UrlValidator { ForceEmptyPath = true, InitialUrl = SuggestedAddress };
            UrlValidationResult result = validator.Validate(ServerAddress);
            Logger.TraceInfo(string.Format("ChangeHostnameViewModel.ValidateInternal: Result: {0}", result.InvalidReason));

            // Only UrlValidationResult.Valid passes. Every other result produces the same resource
            // message, and the specific reason appears only in the trace log.
            IsValid = result == UrlValidationResult.Valid;
            
            InvalidReason = IsValid ? string.Empty : ScopeNode.Properties.Resources.ChangeHostnameDialog_InvalidUrlError;
        }
    }
}
