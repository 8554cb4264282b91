/*
 * Shows the overview of whichever site is currently selected. The constructor clears the
 * DataContext and subscribes to SiteChangedEvent through the shared event aggregator. Each event
 * then replaces the DataContext with a fresh WebReceiverViewModel for the published site, or with
 * null when the published site is null.
 */
using System;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model.Events;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Controls
{
    public partial class SiteOverviewControl : UserControl
    {
        public SiteOverviewControl()
        {
            InitializeComponent();
            UpdateDataContextOnSiteChanged();
        }

        protected IWebReceiverViewModel ViewModel
        {
            get
            {
                return (IWebReceiverViewModel)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
        private void UpdateDataContextOnSiteChanged()
        {
            this.ViewModel = null;

            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
            // If no aggregator can be resolved, no subscription is made and the DataContext stays
            // null for the life of the control.
            if (eventAggregator != null)
            {                
                eventAggregator.GetEvent<SiteChangedEvent>().Subscribe(WebReceiverChanged);
            }
        }

        private void WebReceiverChanged(SiteSummary selecteSite)
        {
            if (selecteSite != null)
            {
                // A new view model is built on every change rather than updating the old one, so
                // bindings always see a whole new DataContext.
                ViewModel = new WebReceiverViewModel(selecteSite);
            }
            else
            {
                ViewModel = null;
            }
        }
    }
}
