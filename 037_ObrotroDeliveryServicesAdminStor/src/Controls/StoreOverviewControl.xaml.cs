/*
 * Shows details of the store announced by StoreChangedNotificationEvent. On construction the
 * control takes a StoreOverviewViewModel from the IoC container as its data context, clears its
 * StoreViewModel, and subscribes to the event. Each notification wraps the store summary in a new
 * StoreViewModel, or clears it on null, on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for StoreOverviewControl.xaml
    /// </summary>
    public partial class StoreOverviewControl : UserControl
    {
        /// <summary>
        /// Sets and gets the ViewModel
        /// </summary>
        protected StoreOverviewViewModel ViewModel
        {
            get
            {
                return (StoreOverviewViewModel)DataContext;
            }

            set
            {
                DataContext = value;
            }
        }

        public StoreOverviewControl()
        {
            InitializeComponent();
            UpdateDataContextOnStoreChanged();
        }

        private void UpdateDataContextOnStoreChanged()
        {
            ViewModel = IoC.Resolve<StoreOverviewViewModel>();
            // The null checks let construction finish even when the container returns nothing.
            if (ViewModel != null)
            {
                ViewModel.StoreViewModel = null;
            }

            var eventAggregator = IoC.Resolve<IEventAggregator>();
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<Events.StoreChangedNotificationEvent>().Subscribe(StoreChanged);
            }
        }

        private void StoreChanged(StoreSiteSummary selectedStore)
        {
            // Marshals the update onto the control's UI thread and blocks the publishing thread
            // until it finishes, so the bound StoreViewModel changes on the thread that owns the
            // bindings.
            Dispatcher.Invoke(
                new Action(() =>
                    {
                        if (selectedStore != null)
                        {
                            ViewModel.StoreViewModel = new StoreViewModel(selectedStore);
                        }
                        else
                        {
                            ViewModel.StoreViewModel = null;
                        }
                    }),
                new object[] { });
        }
    }
}
