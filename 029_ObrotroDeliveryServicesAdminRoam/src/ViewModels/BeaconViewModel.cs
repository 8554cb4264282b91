namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Threading;
    

    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    

    /// <summary>
    /// View model used to display and manage the external beacons
    /// </summary>
    public class BeaconViewModel : PluggableScopeNodeViewModelBase
    {
        /// <summary>
        /// the backing data store for List of external beacons
        /// </summary>
        private readonly ObservableCollection<BeaconDTO> externalBeaconsList;
        
        /// <summary>
        /// the backing data store for Internal Beacon
        /// </summary>
        private BeaconDTO internalBeacon;
        
        /// <summary>
        /// the backing data store for ExternalBeacons Count
        /// </summary>
        private int externalBeaconsCount;

        /// <summary>
        /// Initializes a new instance of the BeaconViewModel class.
        /// </summary>
        public BeaconViewModel()
        {
            Logger.TraceInfo("BeaconViewModel Constructing");
            this.externalBeaconsList = new ObservableCollection<BeaconDTO>();
            
        }

        /// <summary>
        /// Gets or sets beacon representing internal.
        /// </summary>
        public BeaconDTO InternalBeacon
        {
            get
            {
                return this.internalBeacon;
            }

            set
            {
                // Reference comparison: assigning a different object with the same address still
                // raises the notifications.
                if (this.internalBeacon != value)
                {
                    this.internalBeacon = value;
                    this.RaisePropertyChanged("InternalBeacon");
                    // InternalBeaconAddress and BeaconsConfigured are derived from InternalBeacon,
                    // so bound views need their own change notifications.
                    this.RaisePropertyChanged("InternalBeaconAddress");
                    this.RaisePropertyChanged("BeaconsConfigured");
                }
            }
        }
        /// <summary>
        /// Gets External Beacons List
        /// </summary>
        public ObservableCollection<BeaconDTO> ExternalBeaconsList
        {
            get { return this.externalBeaconsList; }
        }

        /// <summary>
        /// Gets the InternalBeaconAddress
        /// </summary>
        public string InternalBeaconAddress
        {
            get
            {
                if (this.InternalBeacon != null)
                {
                    return this.InternalBeacon.Address;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the Count of the current set of ExternalBeacons
        /// </summary>
        public int ExternalBeaconsCount
        {
            get
            {
                return this.externalBeaconsCount;
            }
            set
            {
                this.externalBeaconsCount = value;
                this.RaisePropertyChanged("ExternalBeaconsCount");
                // BeaconsConfigured is notified here, but it reads ExternalBeaconsList.Count, not
                // this field.
                this.RaisePropertyChanged("BeaconsConfigured");
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not there are beacons configured
        /// </summary>
        public bool BeaconsConfigured
        {
            get
            {
                // True when either an internal address is set or at least one external beacon is
                // listed; an internal beacon with an empty address counts as not configured.
                return !string.IsNullOrEmpty(this.InternalBeaconAddress) || this.ExternalBeaconsList.Count > 0;
            }
        }

        /// <summary>
        /// Gets or sets the Dispatcher of this viewmodel
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// This method is called by the controller when updated data is returned from Powershell and must be 
        /// set on the view model.
        /// </summary>
        /// <param name="beaconsSummary">The model which represents a set of beacons </param>
        public void SetBeacons(BeaconsSummary beaconsSummary)
        {
            Logger.TraceInfo("SetBeacons called");
            // The summary is dereferenced before the dispatch, so a null summary is rejected here
            // on the calling thread.
            if (beaconsSummary == null)
            {
                Logger.TraceError("Beacons summary is (null)");
                throw new ArgumentNullException("beaconsSummary");
            }

            if (beaconsSummary.ExternalBeacons != null && beaconsSummary.ExternalBeacons.Count > 0)
            {
                Logger.TraceInfo("{0} External beacons defined", beaconsSummary.ExternalBeacons.Count);
            }
            else
            {
                Logger.TraceInfo("No External beacons defined");
            }

            if (beaconsSummary.InternalBeacons != null && beaconsSummary.InternalBeacons.Count > 0)
            {
                Logger.TraceInfo("'{0}' is defined as internal defined", beaconsSummary.InternalBeacons[0].Address);
            }
            else
            {
                Logger.TraceInfo("No Internal beacons defined");
            }

            // The collection is bound to the view, so updates are marshalled to the dispatcher's
            // thread when one is set. Invoke is synchronous, so exceptions from OnSetBeacons reach
            // the caller either way.
            if(this.Dispatcher != null)
            {
                Dispatcher.Invoke(
                new Action(() =>
                    this.OnSetBeacons(beaconsSummary)));
            }
            else
            {
                this.OnSetBeacons(beaconsSummary);
            }

            

        }

        private void OnSetBeacons(BeaconsSummary beaconsSummary)
        {
            try
            {
                this.ExternalBeaconsList.Clear();
                // A null ExternalBeacons list leaves the cleared list empty, as in SetBeacons.
                if (beaconsSummary.ExternalBeacons != null)
                {
                    beaconsSummary.ExternalBeacons.ForEach(
                    beacon =>
                        {
                            this.ExternalBeaconsList.Add(beacon);
                        });
                }

                // Set after the list is rebuilt so the BeaconsConfigured notification it raises
                // sees the new count.
                this.ExternalBeaconsCount = ExternalBeaconsList.Count;

                //
                // We assume only one item in list.
                //
                if (beaconsSummary.InternalBeacons != null && beaconsSummary.InternalBeacons.Count > 0)
                {
                    this.InternalBeacon = beaconsSummary.InternalBeacons[0];
                }
                else
                {
                    this.InternalBeacon = null;
                }

                foreach (var externalBeacon in this.ExternalBeaconsList)
                {
                    Logger.TraceInfo("External Beacon [Address: {0}] [ID: {1}]", externalBeacon.Address, externalBeacon.ID);
                }
            }
            finally
            {
                // Runs even if populating fails, so the loading state and any refresh error are
                // cleared and the view does not stay in the loading state.
                this.IsLoading = false;
                this.RefreshErrorViewModel = null;
            }
        }

        /// <summary>
        /// Used by the base class to determine if this is an event that needs to be handled by this view model
        /// In this case this checks if the event is for beacons
        /// </summary>
        /// <param name="eventArgs">EventArgs for an event</param>
        /// <returns>returns true if the event is for this view model</returns>
        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForBeacons(eventArgs);
        }
    }
}
