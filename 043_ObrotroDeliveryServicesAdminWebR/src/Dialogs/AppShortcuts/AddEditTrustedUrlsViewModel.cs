/*
 * Holds and validates the single URL typed into the add/edit trusted URL dialog. Before showing
 * the dialog, the hosting command sets CurrentTrustedUrlList, and for an edit also
 * OriginalTrustedUrl. ValidateInternal compares the trimmed entry with the original, then passes
 * it to a UrlValidator that is given the original URL and the current list. The result sets
 * IsValid and InvalidReason. SaveChangesInternal does nothing, because the commands read
 * TrustedUrl themselves after OK.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Properties;
using System;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Dialogs.AppShortcuts
{
    public class AddEditTrustedUrlsViewModel : DialogViewModelBase
    {
        private const char UrlTruncationCharacter = '/';

        private string trustedUrl;
        private string originalTrustedUrl;

        public AddEditTrustedUrlsViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            TrustedUrl = OriginalTrustedUrl = null;
        }

        public ObservableCollection<string> CurrentTrustedUrlList { get; set; }

        public string OriginalTrustedUrl
        {
            get
            {
                return originalTrustedUrl;
            }

            set
            {
                originalTrustedUrl = value == null ? null : value.Trim().TrimEnd(UrlTruncationCharacter);
            }
        }        

        public string TrustedUrl
        {
            get
            {
                return trustedUrl;
            }

            set
            {
                // Null becomes an empty string so ValidateInternal can call Trim without a null
                // check.
                trustedUrl = value == null ? string.Empty : value.Trim();
                this.InvokePropertyChanged("TrustedUrl");
            }
        }


        protected override void ValidateInternal()
        {
            // remove final '/' if it exists
            string newUrl = TrustedUrl.Trim().TrimEnd(UrlTruncationCharacter);

            // In add mode OriginalTrustedUrl is null and can never equal this string, so this
            // shortcut accepting an unchanged entry applies only to edits.
            if (OriginalTrustedUrl == newUrl)
            {
                IsValid = true;
                return;
            }            

            if (UrlHelper.IsValidUri(newUrl) && !string.IsNullOrEmpty(newUrl))
            {
                // The path is stripped from TrustedUrl, the same value the commands store after
                // OK, so validation checks what will actually be added.
                newUrl = UrlHelper.StripPath(TrustedUrl);
            }

            UrlValidator urlValidator = new UrlValidator()
            {
                InitialUrl = OriginalTrustedUrl,
                InvalidUrls = CurrentTrustedUrlList
            };

            UrlValidationResult result = urlValidator.Validate(newUrl);

            // this is now a valid url
            IsValid = (result == UrlValidationResult.Valid);

            if (!IsValid)
            {
                InvalidReason = result.InvalidReason;
            }
        }

        protected override void SaveChangesInternal()
        {
        }
    }
}
