/*
 * Wraps a site summary as a view model for a list of services. Most properties read straight
 * through to the wrapped summary or its IIS site details, and the certificate properties build new
 * status objects on each read. Before storing the summary, the constructor sorts its status
 * message list in place, most severe first, so the shared list is reordered for every holder of
 * that summary. Equality and hashing use the IIS site name, the virtual path and the identity of
 * the status message list.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Commands;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// Derived classes represent a data point in a list of services
    /// </summary>
    public abstract class ServiceSummary<T> : IServiceSummary where T : SiteSummaryBase
    {
        protected ServiceSummary(T siteSummary)
        {
            // Rejected up front because every property dereferences the summary without checking
            // it.
            if (siteSummary == null)
            {
                throw new ArgumentNullException("siteSummary");
            }
            // CompareByType sorts in descending StatusType: Error, Warning, Information, then Ok.
            // List.Sort is not stable, so messages of equal type may change their relative order.
            siteSummary.StatusMessages.Sort(StatusMessage.CompareByType);
            SiteSummary = siteSummary;
        }


        /// <summary>
        /// Confiruation service only. IIS site friendly name
        /// </summary>
        public string FriendlyName
        {
            get
            {
                var summary = SiteSummary;
                // Throws NullReferenceException when the summary has no IISSiteDetails.
                // IISSiteName and IISVirtualPath behave the same way.
                return summary.IISSiteDetails.FriendlyName;
            }
        }

        /// <summary>
        /// Service URL
        /// </summary>
        public string Url
        {
            get
            {
                var summary = SiteSummary;
                return summary.Url;
            }
        }

        /// <summary>
        /// Service ID. E.g. 9d315d70-f9df-401a-bd12-7c3f964cc616
        /// Unique string that identifies a Community
        /// </summary>
        public string ServiceId
        {
            get
            {
                var summary = SiteSummary;
                return summary.ServiceId;
            }
        }

        /// <summary>
        /// Service name suffix for URL. E.g. Credential for: http://host.example/Obrotro/BMCredWS
        /// </summary>
        public string ServiceUrlName
        {
            get
            {
                var summary = SiteSummary;
                return summary.ServiceUrlName;
            }
        }

        /// <summary>
        /// Service URL suffix. E.g. /Obrotro/BMCredWS for: http://host.example/Obrotro/BMCredWS
        /// </summary>
        public string ServiceUrl
        {
            get
            {
                var summary = SiteSummary;
                return summary.ServiceUrl;
            }
        }

        public List<StatusMessage> StatusMessages
        {
            get
            {
                var summary = SiteSummary;
                return summary.StatusMessages;
            }
        }

        public ICommand CopyUrlCommand
        {
            get
            {
                // A new command is built from the current Url on each read.
                return new CopyCommand(Url);
            }
        }

        public string IISSiteName
        {
            get
            {
                var summary = SiteSummary;
                return summary.IISSiteDetails.SiteName;
            }
        }


        public string IISVirtualPath
        {
            get
            {
                var summary = SiteSummary;
                return summary.IISSiteDetails.VirtualPath;
            }
        }

        public bool IsIISProtectedWithSSL
        {
            get
            {
                var summary = SiteSummary;
                return summary.UseHttps;
            }
        }

        public ICertificateStatus IISCertificate
        {
            get
            {
                // HTTP services get null without the certificate being read. For HTTPS, the
                // summary's IISCertificate is wrapped as is, even if it is null.
                if (!IsIISProtectedWithSSL)
                    return null;
                var summary = SiteSummary;
                return new CertificateStatus(summary.IISCertificate);
            }
        }

        public ICertificateStatus SecurityKeysContainer
        {
            get
            {
                var summary1 = SiteSummary;
                // Null when no token certificate is set. Otherwise a new status object is created
                // on each read.
                if (summary1.ServiceTokenCertificate == null)
                    return null;
                var summary2 = SiteSummary;
                return new CertificateStatus(summary2.ServiceTokenCertificate);
            }
        }

        public string TokenCertificateId
        {
            get
            {
                var summary1 = SiteSummary;
                // The id is exposed only when a token certificate object is present, even if
                // ServiceTokenCertificateId itself has a value.
                if (summary1.ServiceTokenCertificate == null)
                    return null;
                var summary2 = SiteSummary;
                return summary2.ServiceTokenCertificateId;
            }
        }

        public string TokenIssuerUrl
        {
            get
            {
                var summary = SiteSummary;
                return summary.ServiceTokenIssuerUrl;
            }
        }

        public T SiteSummary { get; private set; }

        public bool Equals(ServiceSummary<T> other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The status lists are compared by reference, so two summaries holding identical
            // messages in separate lists are not equal.
            return Equals(other.IISSiteName, IISSiteName) && Equals(other.IISVirtualPath, IISVirtualPath) &&
                   Equals(other.StatusMessages, StatusMessages);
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
            // The is check accepts any ServiceSummary<T>, including other derived types.
            if (!(obj is ServiceSummary<T>))
            {
                return false;
            }
            return Equals((ServiceSummary<T>)obj);
        }

        public override int GetHashCode()
        {
            // Combines the same three values Equals compares, so equal objects hash alike. The
            // list adds its reference-based hash.
            int result = (IISSiteName != null ? IISSiteName.GetHashCode() : 0);
            result = (result * 397) ^ (IISVirtualPath != null ? IISVirtualPath.GetHashCode() : 0);
            result = (result * 397) ^ StatusMessages.GetHashCode();
            return result;
        }

        public override string ToString()
        {
            return string.Format("SiteName: {0}, VirtualPath: {1}", IISSiteName, IISVirtualPath);
        }
    }
}
