/*
 * Keeps the list of site view models for the scope node up to date from events. SitesChangedEvent
 * rebuilds the list, sorted by IIS friendly name. SitesRefreshStartedEvent sets IsLoading, and
 * SitesRefreshFailedEvent sets an error view model, and each completed rebuild clears both. After
 * a rebuild, the selection goes to the newly created site if one is named, then to the previously
 * selected name, then to the first site. Every change of selection publishes SiteChangedEvent with
 * the selected summary, or null when nothing is selected.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.Practices.Composite.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model
{
    public class WebReceiversViewModel : PluggableScopeNodeViewModelBase, IWebReceiversViewModel
    {
        private readonly ObservableCollection<IWebReceiverViewModel> sites = new ObservableCollection<IWebReceiverViewModel>();
        private IWebReceiverViewModel selectedSite;

        public WebReceiversViewModel()
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<Events.SitesChangedEvent>()
                .Subscribe(OnRetrieveSites);

            eventAggregator.GetEvent<Events.SitesRefreshStartedEvent>()
                .Subscribe(_ => IsLoading = true);

            eventAggregator.GetEvent<Events.SitesRefreshFailedEvent>()
                .Subscribe(e => RefreshErrorViewModel = new RefreshErrorViewModel { ErrorDescription = e.Message });
        }

        public ObservableCollection<IWebReceiverViewModel> Sites
        {
            get
            {
                return sites;
            }
        }

        public IWebReceiverViewModel SelectedSite
        {
            get
            {
                return selectedSite;
            }
            set
            {
                // Compares references, so assigning an equal but different view model still counts
                // as a change and publishes again.
                if (selectedSite != value)
                {
                    selectedSite = value;
                    RaisePropertyChanged("SelectedSite");
                    var siteSummary = selectedSite != null ? selectedSite.SiteSummary : null;
                    var eventAggregator = IoC.Resolve<IEventAggregator>();
                    eventAggregator.GetEvent<Events.SiteChangedEvent>().Publish(siteSummary);
                }
            }
        }

        public String NewlyCreatedSiteName { get; set; }
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// When a Dispatcher is set, the rebuild runs synchronously on that dispatcher's thread.
        /// Without one, it runs on the thread that published the event.
        /// </summary>
        private void OnRetrieveSites(List<SiteSummary> receiverSiteSummaries)
        {
            if (Dispatcher != null)
            {
                Action action = () => OnRetrieveSitesImpl(receiverSiteSummaries);
                Dispatcher.Invoke(action, new object [] {});
            }
            else
            {
                OnRetrieveSitesImpl(receiverSiteSummaries);
            }
        }

        private void OnRetrieveSitesImpl(List<SiteSummary> receiverSiteSummaries)
        {
            // The pending name of a newly created site wins over the current selection.
            var siteNameToSelect = NewlyCreatedSiteName;
            if (string.IsNullOrEmpty(siteNameToSelect) && SelectedSite != null
                && !String.IsNullOrEmpty(SelectedSite.FriendlyName))
            {
                siteNameToSelect = SelectedSite.FriendlyName;
            }
            Logger.TraceInfo("Store to Select: {0}", siteNameToSelect);
            sites.Clear();
            // A null list makes OrderBy throw ArgumentNullException.
            var receiverSiteSummariesOrderedByName = receiverSiteSummaries.OrderBy(receiverSiteSummary => receiverSiteSummary.IISSiteDetails.FriendlyName).ToList();
            foreach (var receiverSiteSummary in receiverSiteSummariesOrderedByName)
            {
                sites.Add(CreateWebReceiverViewModel(receiverSiteSummary));
            }

            if (sites.Count > 0)
            {
                // The selection is cleared first, so subscribers see two SiteChangedEvents. For
                // example, with "B" selected and the sites A, B and C, they get null and then the
                // new B view model.
                SelectedSite = null;
                if (!string.IsNullOrEmpty(siteNameToSelect))
                {
                    // String.Equals is ordinal and case-sensitive, and only the first match is
                    // taken.
                    foreach (var site in sites.Where(site => site.FriendlyName.Equals(siteNameToSelect)))
                    {
                        SelectedSite = site;
                        break;
                    }
                }

                if (SelectedSite == null)
                {
                    SelectedSite = sites[0];
                }
            }
            else
            {
                // If nothing was selected before, assigning null again publishes no event.
                SelectedSite = null;
            }

            // The created-site name is cleared so that it steers only one refresh.
            NewlyCreatedSiteName = string.Empty;
            IsLoading = false;
            RefreshErrorViewModel = null;
        }

        private IWebReceiverViewModel CreateWebReceiverViewModel(SiteSummary receiverSiteSummary)
        {
            return new WebReceiverViewModel(receiverSiteSummary);
        }

        /// <summary>
        /// Returns false for every event, so this node never claims any service event.
        /// </summary>
        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return false;
        }

        /// <summary>
        /// Gives interface callers read-only access to the base IsLoading flag.
        /// </summary>
        bool IWebReceiversViewModel.IsLoading
        {
            get
            {
                return IsLoading;
            }
        }
    }
}
