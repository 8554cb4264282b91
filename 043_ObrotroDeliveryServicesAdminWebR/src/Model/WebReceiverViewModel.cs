/*
 * Wraps one SiteSummary for display. It copies the site's status messages and derives a text
 * describing who can reach the site. When neither internal nor external access is enabled, it adds
 * an error status whose command publishes a request to manage authentication protocols. A null
 * summary leaves AccessDescription null and StatusItems empty.
 */
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model
{
    public class WebReceiverViewModel : ServiceSummary<SiteSummary>, IWebReceiverViewModel
    {
        private const string ManageProtocolsActionId = "ManageAuthenticationProtocols";
        private readonly ObservableCollection<StatusMessage> statusItems = new ObservableCollection<StatusMessage>();

        public WebReceiverViewModel(SiteSummary receiverSiteSummary)
            : base(receiverSiteSummary)
        {
            if (receiverSiteSummary != null)
            {
                // Copy status items from receiverSiteSummary
                if (receiverSiteSummary.StatusMessages != null)
                {
                    foreach (var statusItem in receiverSiteSummary.StatusMessages)
                    {
                        statusItems.Add(statusItem);
                    }
                }
                // A null or empty friendly name is replaced by the remote-store caption. The
                // result is written onto the summary that was passed in, so every other holder of
                // that object sees the new name.
                receiverSiteSummary.StoreFriendlyName = !string.IsNullOrEmpty(SiteSummary.StoreFriendlyName) ? SiteSummary.StoreFriendlyName : Properties.Resources.CreateSiteWizard_StoreUrl_Select_Remote_Store;

                // Set up access description
                if (receiverSiteSummary.LogonMethod == LogonMethod.ReferToWebConfig)
                {
                    AccessDescription = Properties.Resources.SiteAccessDescription_ReferToWebConfig;
                }
                else if (receiverSiteSummary.InternalAccess)
                {
                    AccessDescription = receiverSiteSummary.ExternalAccess ? Properties.Resources.SiteAccessDescription_InternalAndExternalNetworks : Properties.Resources.SiteAccessDescription_InternalNetworksOnly;
                }
                else
                {
                    AccessDescription = receiverSiteSummary.ExternalAccess ? Properties.Resources.SiteAccessDescription_ExternalNetworksOnly : Properties.Resources.SiteAccessDescription_NoAccess;
                }

                // Add status item to reconfigure authentication protocols if not InternalAccess and not ExternalAccess
                if (!receiverSiteSummary.InternalAccess && !receiverSiteSummary.ExternalAccess)
                {
                    statusItems.Add(new StatusMessage
                                        {
                                            StatusType = StatusType.Error,
                                            Text = Properties.Resources.SiteAccessStatusMessage_NoAccess,
                                            Command = new DelegateCommand<object>(_ => RequestAddAuthenticationMethods())
                                        });
                }
            }
        }

        public string AccessDescription { get; private set; }

        public ObservableCollection<StatusMessage> StatusItems
        {
            get { return statusItems; }
        }

        private void RequestAddAuthenticationMethods()
        {
            Logger.TraceInfo("WebReceiverViewModel.RequestAddAuthenticationMethods");
            // The aggregator is resolved from the container on every call, and the request names
            // the "Authentication" target and the protocol-management action id.
            var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
            eventAggregator.GetEvent<RequestActionEvent>().Publish(new RequestActionEventArgs("Authentication", ManageProtocolsActionId));
        }

        /// <summary>
        /// Explicit interface implementation that exposes the summary held by the base class.
        /// </summary>
        SiteSummary IWebReceiverViewModel.SiteSummary
        {
            get { return SiteSummary; }
        }
    }
}
