/*
 * Backs the Authentication scope node with its list of displayable protocols, the selected
 * protocol and a site summary. SetAuthenticationSummary runs the update on the Dispatcher when one
 * is set, and otherwise on the calling thread. The update rebuilds Protocols and keeps the earlier
 * selection when a protocol with the same ProtocolChoice still exists; otherwise it picks the
 * first protocol. It then appends status messages from the extensions and wraps the summary. Every
 * assignment to SelectedProtocol publishes an AuthenticationMethodChangedNotificationEvent, and
 * IsForMe limits service events to this node.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Authentication.Models
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Authentication.Controls;
    using Obrotro.DeliveryServices.Admin.Authentication.Events;
    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

    /// <summary>
    /// ViewModel for the Authentication scope node.
    /// </summary>
    public class AuthenticationViewModel : PluggableScopeNodeViewModelBase
    {
        /// <summary>
        /// This is a single readonly instance that is cleared and refilled in place, so bound views
        /// keep the same collection.
        /// </summary>
        private readonly ObservableCollection<ProtocolViewModel> protocols = new ObservableCollection<ProtocolViewModel>();

        // View components
        private AuthenticationSiteSummaryViewModel siteSummaryViewModel;

        private ProtocolViewModel selectedProtocol;

        /// <summary>
        /// When this is null, summaries are applied on whatever thread calls
        /// SetAuthenticationSummary.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Gets the protocols.
        /// </summary>
        /// <value>The protocols.</value>
        public ObservableCollection<ProtocolViewModel> Protocols
        {
            get
            {
                return protocols;
            }
        }

        public ProtocolViewModel SelectedProtocol
        {
            get
            {
                return selectedProtocol;
            }

            set
            {
                selectedProtocol = value;
                RaisePropertyChanged("SelectedProtocol");
                // This publishes on every set, including null and a repeated value. A refresh
                // therefore publishes null first, then the protocol it chooses.
                EventAggregator.GetEvent<AuthenticationMethodChangedNotificationEvent>().Publish(selectedProtocol == null ? null : selectedProtocol.Protocol);
            }
        }

        public AuthenticationSiteSummaryViewModel SiteSummaryViewModel
        {
            get
            {
                return siteSummaryViewModel;
            }

            private set
            {
                // IsLoading is cleared on every set, but RefreshErrorViewModel is cleared only
                // when the reference changes.
                IsLoading = false;
                if (!ReferenceEquals(siteSummaryViewModel, value))
                {
                    siteSummaryViewModel = value;
                    RaisePropertyChanged("SiteSummaryViewModel");
                    RefreshErrorViewModel = null;
                }
            }
        }

        internal void SetAuthenticationSummary(AuthenticationSiteSummary authSummary, IEnumerable<IAuthenticationExtension> authenticationExtensions)
        {
            if (Dispatcher != null)
            {
                // Invoke is synchronous, so the caller blocks until the UI thread has applied the
                // summary.
                Dispatcher.Invoke(delegate
                {
                    SetAuthenticationSummaryImpl(authSummary, authenticationExtensions);
                });
            }
            else
            {
                SetAuthenticationSummaryImpl(authSummary, authenticationExtensions);
            }
        }

        private void SetAuthenticationSummaryImpl(AuthenticationSiteSummary authSummary, IEnumerable<IAuthenticationExtension> authenticationExtensions)
        {
            // The selection is captured before Protocols is cleared so it can be restored after
            // the list is rebuilt.
            var previouslySelected = SelectedProtocol;
            Protocols.Clear();

            if (authSummary == null)
            {
                SiteSummaryViewModel = null;
            }
            else
            {
                if (authSummary.Protocols != null)
                {
                    foreach (var protocol in authSummary.Protocols.Where(DisplayProtocol()))
                    {
                        Protocols.Add(new ProtocolViewModel(protocol));
                    }

                    SelectedProtocol = null;
                    if (Protocols.Count > 0)
                    {
                        // For example, if the old selection had ProtocolChoice Forms, the first
                        // new protocol with ProtocolChoice Forms is selected. The break stops at
                        // that first match.
                        if (previouslySelected != null && !string.IsNullOrEmpty(previouslySelected.Protocol.ProtocolChoice))
                        {
                            foreach (var protocol in Protocols.Where(p => p.Protocol.ProtocolChoice.Equals(previouslySelected.Protocol.ProtocolChoice)))
                            {
                                SelectedProtocol = protocol;
                                break;
                            }
                        }
                        
                        // This runs when there was no previous selection, it had an empty choice,
                        // or no new protocol matched it.
                        if (SelectedProtocol == null)
                        {
                            SelectedProtocol = Protocols[0];
                        }
                    }
                }

                // The messages are added to the passed summary object itself, so each call with
                // the same object appends them again.
                foreach (var authenticationExtension in authenticationExtensions)
                {
                    authSummary.StatusMessages.AddRange(authenticationExtension.GetStatusMessages());
                }
                SiteSummaryViewModel = new AuthenticationSiteSummaryViewModel(authSummary);
            }
            
            // This is reached for a null summary as well, so loading and error state are reset in
            // both cases.
            IsLoading = false;
            RefreshErrorViewModel = null;
        }

        /// <summary>
        /// Protocols whose Display flag is false are left out of the list.
        /// </summary>
        private static System.Func<AuthenticationProtocol, bool> DisplayProtocol()
        {
            return protocol => protocol.Display;
        }

        /// <summary>
        /// Only execute ServiceEvent handlers for the Authentication node (ie. discard the event if it is for a different node)
        /// </summary>
        /// <param name="eventArgs">The ServiceEventArgs that describe the event.</param>
        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForAuthentication(eventArgs);
        }
    }
}
