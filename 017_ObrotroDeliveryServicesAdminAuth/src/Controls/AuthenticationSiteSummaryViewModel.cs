/*
 * Wraps an authentication site summary for display. It adds a count of protocols that are both
 * enabled and displayed, and copies the summary's status messages into an observable collection a
 * WPF view can bind to. Both values are captured once in the constructor, so protocols or messages
 * added to the summary afterwards are not reflected. Equality compares site name, service URL,
 * virtual path, method count, status messages and security keys container.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Controls
{
    public class AuthenticationSiteSummaryViewModel : ServiceSummary<AuthenticationSiteSummary>
    {
        private readonly ObservableCollection<StatusMessage> statusItems = new ObservableCollection<StatusMessage>();

        public AuthenticationSiteSummaryViewModel(AuthenticationSiteSummary authenticationSiteSummary)
            : base(authenticationSiteSummary)
        {
            // Counts only protocols with both flags set; for example, three protocols where one is
            // disabled and another hidden give 1.
            NumberMethodsEnabled = authenticationSiteSummary.Protocols.Count(protocol => protocol.Enabled && protocol.Display);

            //loop thru authenticationSiteSummary.StatusMessages and add to StatusMessages observable collection for UI to listen and display
            Trace.WriteLine("Adding status messages");
            // Each message is written to the trace output, then added in the summary's order.
            foreach (var statusMessage in authenticationSiteSummary.StatusMessages)
            {
                Trace.WriteLine(statusMessage.Text);
                statusItems.Add(statusMessage);
            }
        }

        public ObservableCollection<StatusMessage> StatusItems
        {
            get { return statusItems; }
        }

        public int NumberMethodsEnabled { get; protected set; }

        /// <summary>
        /// A null argument gives false and the same instance gives true; otherwise every listed
        /// property must match under object.Equals.
        /// </summary>
        public bool Equals(AuthenticationSiteSummaryViewModel other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.IISSiteName, IISSiteName) && Equals(other.ServiceUrl, ServiceUrl) &&
                   Equals(other.IISVirtualPath, IISVirtualPath) && Equals(other.NumberMethodsEnabled, NumberMethodsEnabled) &&
                   Equals(other.StatusMessages, StatusMessages) && Equals(other.SecurityKeysContainer, SecurityKeysContainer);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AuthenticationSiteSummaryViewModel);
        }

        /// <summary>
        /// Extends the base class hash with the enabled-method count.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            result = (result * 397) ^ NumberMethodsEnabled.GetHashCode();
            return result;
        }
    }
}
