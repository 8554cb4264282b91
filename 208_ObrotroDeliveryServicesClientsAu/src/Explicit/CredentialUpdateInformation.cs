/*
 * Turns the credential update part of a token response into display values, starting every string
 * at empty and both flags at false. Only the first entry of CredentialUpdateList is read. The name
 * and ID are taken whenever that entry exists. Expiry details are filled in only when the entry
 * also supplies an update service URL. TimeRemaining ends up as a whole number of days written in
 * invariant culture, or stays empty.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using System.Globalization;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class CredentialUpdateInformation
    {
        /// <summary>
        /// Defaults are set before the null checks, so a null response or a null list still yields
        /// a usable object with empty strings and false flags.
        /// </summary>
        public CredentialUpdateInformation(RequestTokenResponseWithCredentialUpdate requestTokenResponseWithCredentialUpdate)
        {
            this.DisplayName = string.Empty;
            this.AuthenticationInfoId = string.Empty;
            this.ExpiryTime = string.Empty;
            this.TimeRemaining = string.Empty;
            this.CredentialUpdateUrl = string.Empty;
            this.IsExpiryNotificationEnabled = false;
            this.IsChangePasswordEnabled = false;

            if (requestTokenResponseWithCredentialUpdate == null || requestTokenResponseWithCredentialUpdate.CredentialUpdateList == null)
            {
                return;
            }

            PopulateInfo(requestTokenResponseWithCredentialUpdate);
        }

        public string DisplayName { get; private set; }
        public string AuthenticationInfoId { get; private set; }
        public string ExpiryTime { get; private set; }
        public string CredentialUpdateUrl { get; private set; }
        public string TimeRemaining { get; private set; }
        public bool IsExpiryNotificationEnabled { get; private set; }
        public bool IsChangePasswordEnabled { get; private set; }

        private void PopulateInfo(RequestTokenResponseWithCredentialUpdate requestTokenResponseWithCredentialUpdate)
        {
            // An empty list gives null here, and the object keeps all of its defaults.
            CredentialUpdateInfo credentialUpdateInfo = requestTokenResponseWithCredentialUpdate.CredentialUpdateList.FirstOrDefault();

            if (credentialUpdateInfo == null)
            {
                return;
            }

            // Name and ID are copied as they are, so a null in the entry replaces the empty-string
            // default with null.
            this.DisplayName = credentialUpdateInfo.Name;
            this.AuthenticationInfoId = credentialUpdateInfo.Id;
            this.CredentialUpdateUrl = credentialUpdateInfo.UpdateServiceUrl;
            // Password change depends only on the update URL being non-empty; without one, expiry
            // and time-remaining data are ignored entirely.
            this.IsChangePasswordEnabled = !string.IsNullOrEmpty(this.CredentialUpdateUrl);

            if (this.IsChangePasswordEnabled == false)
            {
                return;
            }

            this.ExpiryTime = credentialUpdateInfo.Expiry;
            // Notification follows ExpirySpecified alone, whatever the Expiry text holds.
            this.IsExpiryNotificationEnabled = credentialUpdateInfo.ExpirySpecified;

            try
            {
                // { 0 }.{ 00:00:00 }
                TimeSpan time = TimeSpan.Parse(credentialUpdateInfo.TimeRemaining);
                // "3.04:00:00" gives Days 3, so "3". "0.12:00:00" is positive but has Days 0, so
                // "0". A zero or negative span leaves the value empty, and so does a null or
                // unparsable string, because the catch swallows the parse error.
                if (time.Ticks > 0)
                {
                    this.TimeRemaining = time.Days.ToString(CultureInfo.InvariantCulture);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Diagnostic text that leaves out CredentialUpdateUrl.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format("[DisplayName: {0}] [AuthenticationInfoId: {1}] [ExpiryTime: {2}] [TimeRemaining: {3}] [IsChangePasswordEnabled: {4}] [IsExpiryNotificationEnabled: {5}]",
                              this.DisplayName,
                              this.AuthenticationInfoId,
                              this.ExpiryTime,
                              this.TimeRemaining,
                              this.IsChangePasswordEnabled,
                              this.IsExpiryNotificationEnabled);
        }
    }
}
