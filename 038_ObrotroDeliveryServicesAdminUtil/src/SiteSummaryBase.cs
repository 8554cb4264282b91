/*
 * Holds the collected state of one community service: URL, HTTPS use, IIS site details, and the
 * IIS and token certificates. From this it derives a default set of status messages. The
 * StatusMessages list belongs to the instance and is handed out directly for callers to fill or
 * reorder. GetDefaultStatusMessages builds a separate list and leaves it untouched. Subclasses
 * supply the service URL name and path. Equality requires the same runtime type and compares the
 * URL, the site details, both certificates and the status list.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// Base class for holding status for a community
    /// </summary>
    public abstract class SiteSummaryBase
    {
        /// <summary>
        /// These strings are the Id values put on generated status messages. They let callers find
        /// a message without matching its localized text, so compare against the constants rather
        /// than literals.
        /// </summary>
        public const string CertificateAboutToExpire = "CertificateAboutToExpire";
        public const string CertificateExpired = "CertificateExpired";
        public const string CertificateIsInvalid = "CertificateIsInvalid";
        public const string CertificateMismatch = "CertificateMismatch";
        public const string UnableToDetermineCertificateStatus = "UnableToDetermineCertificateStatus";
        public const string SecurityKeysExpired = "SecurityKeysExpired";
        public const string SecurityKeysNotExpired = "SecurityKeysNotExpired";
        public const string SecurityKeysMissing = "SecurtyKeysMissing";
        public const string UsingHttps = "UsingHttps";
        public const string UsingHttp = "UsingHttp";

        /// <summary>
        /// Readonly, so the list reference stays the same for the object's lifetime, and the getter
        /// returns this same instance.
        /// </summary>
        private readonly List<StatusMessage> statusMessages = new List<StatusMessage>();

        /// <summary>
        /// Service URL
        /// </summary>
        public string Url { get; set; }

        public bool UseHttps { get; set;}

        /// <summary>
        /// Service ID. E.g. 9d315d70-f9df-401a-bd12-7c3f964cc616
        /// Unique string that identifies a Community.
        /// </summary>
        public string ServiceId { get; set; }

        /// <summary>
        /// Service name part of the URL. Example: Credential for https://host/Credential.svc
        /// </summary>
        public abstract string ServiceUrlName { get; }

        /// <summary>
        /// Service URL without the hostname. Example: /Credential.svc for https://host/Credential.svc
        /// </summary>
        public abstract string ServiceUrl { get; }

        public IISSiteDetails IISSiteDetails { get; set; }

        /// <summary>
        /// SSL certificate for the service.
        /// Null if credential service is not protected with HTTPS
        /// </summary>
        public ICertificate IISCertificate { get; set;  }

        /// <summary>
        /// Service certificate (the one used to encrypt tokens for
        /// the authentication service.
        /// Null if the service is not a community service.
        /// </summary>
        public ICertificate ServiceTokenCertificate { get; set; }

        public string ServiceTokenCertificateId { get; set; }

        public string ServiceTokenIssuerUrl { get; set; }

        public List<StatusMessage> StatusMessages
        {
            get
            {
                return statusMessages;
            }
        }

        public List<StatusMessage> GetDefaultStatusMessages()
        {
            // Creates a new list on each call. This local shadows the field, so the instance's
            // StatusMessages are neither read nor changed.
            var statusMessages = new List<StatusMessage>();

            // HTTPS adds an Ok message and then at most one certificate message. HTTP adds a
            // single warning instead and skips the IIS certificate checks.
            if (UseHttps)
            {
                statusMessages.Add(new StatusMessage {StatusType = StatusType.Ok, Text = Properties.Resources.Service_using_HTTPS, Id = UsingHttps});

                if (IISCertificate == null)
                {
                    statusMessages.Add(new StatusMessage { StatusType = StatusType.Information, Text = Properties.Resources.Unable_to_determine_certificate_status, Id = UnableToDetermineCertificateStatus });
                }
                else
                {
                    if (IISCertificate.IsValid)
                    {
                        // TimeSpan.Days truncates, so 29 days 23 hours counts as 29 and warns,
                        // while exactly 30 days does not.
                        if (IISCertificate.TimeBeforeExpired.Days < 30)
                            statusMessages.Add(new StatusMessage { StatusType = StatusType.Warning, Text = Properties.Resources.Certificate_is_about_to_expire, Id = CertificateAboutToExpire });
                    }
                    else
                    {
                        // Only the expired reason becomes a warning. Every other reason, including
                        // a null reason, becomes an error.
                        if (IISCertificate.InvalidReason == InvalidCertificateReason.CertificateExpired)
                        {
                            statusMessages.Add(new StatusMessage { StatusType = StatusType.Warning, Text = Properties.Resources.Certificate_has_expired, Id = CertificateExpired });
                        }
                        else
                        {
                            statusMessages.Add(new StatusMessage { StatusType = StatusType.Error, Text = Properties.Resources.Certificate_is_invalid, Id = CertificateIsInvalid });
                        }
                    }
                }
            }
            else
            {
                statusMessages.Add(new StatusMessage { StatusType = StatusType.Warning, Text = Properties.Resources.Service_using_HTTP_not_HTTPS, Id = UsingHttp });
            }

            if (ServiceTokenCertificate != null)
            {
                // The token certificate is checked only against its expiry date, using
                // DateTime.UtcNow rather than SystemTime, so other invalid states are not
                // reported. If ExpiryDate was yesterday, the expired error is added and the 30-day
                // check is skipped.
                if (ServiceTokenCertificate.ExpiryDate < DateTime.UtcNow)
                {
                    statusMessages.Add(new StatusMessage { StatusType = StatusType.Error, Text = Properties.Resources.SecurityKeys_Expired, Id = SecurityKeysExpired });
                }
                else
                {
                    // The resource text is formatted with the expiry date as argument {0}.
                    if (ServiceTokenCertificate.TimeBeforeExpired.Days < 30)
                        statusMessages.Add(new StatusMessage { StatusType = StatusType.Warning, Text = String.Format(Properties.Resources.SecurityKeys_Not_Expired, ServiceTokenCertificate.ExpiryDate), Id = SecurityKeysNotExpired });
                }
            }
            else
            {
                // A missing token certificate is reported as an error whatever the HTTPS state.
                statusMessages.Add(new StatusMessage { StatusType = StatusType.Error, Text = Properties.Resources.SecurityKeys_Missing, Id = SecurityKeysMissing });
            }

            return statusMessages;
        }

        public bool Equals(SiteSummaryBase other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // StatusMessages is compared by list reference, so summaries built with separate lists
            // differ even when their messages match.
            return Equals(other.Url, Url) && Equals(other.IISSiteDetails, IISSiteDetails) && Equals(other.IISCertificate, IISCertificate) && Equals(other.StatusMessages, StatusMessages) && Equals(other.ServiceTokenCertificate, ServiceTokenCertificate);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact runtime type match, so two different subclasses never compare
            // equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((SiteSummaryBase)obj);
        }

        public override int GetHashCode()
        {
            int result = (Url != null ? Url.GetHashCode() : 0);
            result = (result * 397) ^ (IISSiteDetails != null ? IISSiteDetails.GetHashCode() : 0);
            result = (result * 397) ^ (IISCertificate != null ? IISCertificate.GetHashCode() : 0);
            // Uses the list's reference hash to match Equals. ServiceId, UseHttps and the token id
            // and issuer are left out of both.
            result = (result * 397) ^ statusMessages.GetHashCode();
            result = (result * 397) ^ (ServiceTokenCertificate != null ? ServiceTokenCertificate.GetHashCode() : 0);
            return result;
        }
    }
}
