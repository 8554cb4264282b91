using System.Collections.ObjectModel;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.ScopeNode.Model
{
    /// <summary>
    /// Public interface of the viewmodel to encapsulate the underlying instance to the consumers
    /// </summary>
    public interface IWebReceiverViewModel : IServiceSummary
    {
        /// <summary>
        /// Summary of the site this entry represents; the form view publishes it when this site is
        /// selected.
        /// </summary>
        SiteSummary SiteSummary
        {
            get;
        }
    }

    /// <summary>
    /// The view model
    /// </summary>
    public interface IWebReceiversViewModel
    {
        ObservableCollection<IWebReceiverViewModel> Sites
        {
            get;
        }

        /// <summary>
        /// Read by the form view during initialization; null means no site is selected and nothing
        /// is published.
        /// </summary>
        IWebReceiverViewModel SelectedSite
        {
            get;set;
        }

        /// <summary>
        /// Set after the create wizard finishes with OK, before the site list is refreshed.
        /// </summary>
        string NewlyCreatedSiteName
        {
            get;set;
        }

        bool IsLoading
        {
            get;
        }

        Dispatcher Dispatcher
        {
            get;
            set;
        }
    }
}
