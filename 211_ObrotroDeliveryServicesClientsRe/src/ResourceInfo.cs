/*
 * Carries one resource's description to outside code: display text, flags, keyword and client-type
 * lists, and the URLs for launching, icons, subscription, power-off and desktop assignment. Only
 * this assembly can set most values, but any caller can set IcaLaunchRetryUrl and
 * TicketedContentUrl.
 */
namespace Obrotro.DeliveryServicesClients.Resources
{
    
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.DazzleResources.Contract;

    public class ResourceInfo
    {
        public string Id { get; internal set; }

        public string Title { get; internal set; }

        public string Path { get; internal set; }

        public string Summary { get; internal set; }

        public string Type { get; internal set; }

        public string ResourceUrl { get; internal set; }

        public string IconId { get; internal set; }

        public string IconUrl { get; internal set; }

        public string IcaLaunchUrl { get; internal set; }

        public string IcaLaunchRetryUrl { get; set; }

        public string SubscriptionUrl { get; internal set; }

        /// <summary>
        /// Nullable, so null means no status was supplied.
        /// </summary>
        public SubscriptionStatusDto? SubscriptionStatus { get; internal set; }

        public SubscriptionPropertiesDto SubscriptionProperties { get; internal set; }

        public List<string> Keywords { get; internal set; }

        public bool Enabled { get; internal set; }

        public bool Recommended { get; internal set; }

        public bool RequiresWorkFlow { get; internal set; }

        public bool RequiresVpn { get; internal set; }

        public string MachinePowerOffUrl { get; internal set; }

        public string PreLaunchUrl { get; internal set; }

        public List<string> ClientTypes { get; internal set; }

        public string ContentLocation { get; internal set; }

        /// <summary>
        /// True only when Type ends with ".Document" and ContentLocation is non-empty; for example,
        /// Type "App.Document" with ContentLocation "" gives false. Type must be set first, since
        /// EndsWith is called on it directly.
        /// </summary>
        public bool IsDocument
        {
            get { return Type.EndsWith(".Document") && !string.IsNullOrEmpty(ContentLocation); }
        }

        public string TicketedContentUrl { get; set; }

        public string DesktopAssignmentType { get; internal set; }

        public string DesktopHostname { get; internal set; }

        public string AssignDesktopUrl { get; internal set; }
    }
}
