/*
 * Keeps a merchandising server URL and its host name (FQDN) in step for an editing control. A URL
 * passes only if it is absolute, uses https, has a path ending with the resource suffix, passes
 * UrlValidator, and has an authority equal, ignoring case, to the text left after the resource
 * prefix and suffix are trimmed. Setting ServerFQDN builds prefix + name + suffix and, if that URL
 * is valid, assigns it to ServerUrl. That setter validates again, stores the Uri and writes the
 * parsed authority back into ServerFQDN.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls
{
    public class MerchandisingServerUpdaterViewModel : ControlViewModelBase
    {
        private Uri serverUri;
        private string serverFQDN;

        public MerchandisingServerUpdaterViewModel()
        {
            // The field starts null, so this assignment runs the ServerFQDN setter, which sets
            // IsValid and InvalidReason from the first moment.
            ServerFQDN = String.Empty;
        }

        public Uri ServerUri { get { return serverUri; } }

        public string ServerUrl 
        { 
            get { return serverUri != null ? serverUri.OriginalString : String.Empty; }
            set
            {
                // An unchanged URL is not validated again. This stops the ServerFQDN write-back
                // below from looping.
                if ((serverUri == null) || (serverUri.OriginalString != value))
                {
                    ValidateUrl(value, ExtractExpectedFQDNFromUrl(value));
                    // On a bad URL the setter throws and serverUri keeps its earlier value.
                    if (!IsValid) throw new ArgumentException(InvalidReason);

                    serverUri = new Uri(value, UriKind.Absolute);
                    // The write-back stops once the authority equals the stored name, because the
                    // ServerFQDN setter acts only on a changed value.
                    this.ServerFQDN = serverUri.Authority;
                    OnPropertyChanged("ServerUrl");
                }
            }
        }

        public string ServerFQDN 
        { 
            get { return serverFQDN; }
            set
            {
                if (serverFQDN != value)
                {
                    serverFQDN = value;
                    var url = Resources.ManageReceiverUpdates_MerchandisingServerUrlPrefix + value + Resources.ManageReceiverUpdates_MerchandisingServerUrlSuffix;
                    // An invalid name is still stored and announced, but ServerUrl keeps its last
                    // valid value and IsValid stays false.
                    ValidateUrl(url, value);
                    if (IsValid)
                    {
                        this.ServerUrl = url;
                    }

                    OnPropertyChanged("ServerFQDN");
                }
            }
        }

        #region Helper Methods

        private string ExtractExpectedFQDNFromUrl(string url)
        {
            return url.TrimStartString(Resources.ManageReceiverUpdates_MerchandisingServerUrlPrefix)
                      .TrimEndString(Resources.ManageReceiverUpdates_MerchandisingServerUrlSuffix);
        }

        /// <summary>
        /// The checks run from cheapest to strictest, and each failure returns early. A malformed
        /// URL throws in the Uri constructor and is caught as invalid. The finally block always
        /// sets InvalidReason from the final IsValid, including after an early return.
        /// </summary>
        private void ValidateUrl(string url, string expectedAuthority)
        {
            IsValid = true;
            try
            {
                var locUri = new Uri(url, UriKind.Absolute);
                if ((locUri.Scheme != Uri.UriSchemeHttps) || !locUri.AbsolutePath.EndsWith(Resources.ManageReceiverUpdates_MerchandisingServerUrlSuffix))
                {
                    IsValid = false;
                    return;
                }

                var result = new UrlValidator().Validate(url);
                if (result != UrlValidationResult.Valid)
                {
                    IsValid = false;
                    return;
                }

                IsValid = locUri.Authority.Equals(expectedAuthority, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                IsValid = false;
            }
            finally
            {
                InvalidReason = IsValid ? String.Empty : Resources.ManageReceiverUpdates_YouMustEnterAValidServerName;
            }
        }
        
        #endregion
    }
}
