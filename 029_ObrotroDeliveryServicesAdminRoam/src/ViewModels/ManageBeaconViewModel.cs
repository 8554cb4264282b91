/*
 * Holds the state behind the manage-beacons dialog: a list of external beacons with a selection,
 * and one internal beacon shown either as an address typed by the user or as a default. The
 * constructor loads both lists through IRoamingBL and subscribes to BeaconsChangedEvent, so the
 * list is rebuilt from the event's summary whenever one arrives. The internal add, update and
 * remove methods change the list, and each list change goes through the optional Dispatcher when
 * one is set, otherwise running on the calling thread. ValidateInternal requires a valid URL for a
 * user-defined internal beacon and at least two external beacons. SaveChangesInternal writes the
 * internal beacon first, then the external list.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Roaming.Beacons.Commands;
using Obrotro.DeliveryServices.Admin.Roaming.Beacons.Properties;
using Obrotro.DeliveryServices.Admin.Roaming.Common.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels
{
    public class ManageBeaconViewModel : RoamingViewModelBase, IAddEditRemoveListViewModel<BeaconDTO>
    {
        #region Variables

        /// <summary>
        /// Current item in the external list; it is null when the list is empty, because the
        /// constructor picks the first item or default.
        /// </summary>
        private BeaconDTO _selectedExternalBeacon;
        /// <summary>
        /// True when the internal beacon is shown as an address typed by the user; it decides both
        /// what ValidateInternal checks and which beacon SaveChangesInternal writes.
        /// </summary>
        private bool _isInternalBeaconUserDefined;
        private string _userDefinedInternalBeaconAddress;
        /// <summary>
        /// First entry of the last internal list loaded; only its ID and Address are read here.
        /// </summary>
        private BeaconDTO _internalBeacon;
        /// <summary>
        /// Readonly and never replaced, so bindings to ExternalBeacons stay attached; refreshes
        /// clear and refill this same instance instead.
        /// </summary>
        private readonly ObservableCollection<BeaconDTO> _externalBeacons = new ObservableCollection<BeaconDTO>();

        #endregion

        #region Constructor

        /// <summary>
        /// During construction Dispatcher is still null, because an object initializer such as the
        /// one in ManageBeacons runs only after the constructor returns; the first load below
        /// therefore runs directly on the constructing thread.
        /// </summary>
        public ManageBeaconViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            Logger.TraceInfo("ManageBeaconViewModel Constructing");

            WindowTitle = Resources.ManageBeaconsDialog_WindowTitle;

            EventAggregator = IoC.Resolve<IEventAggregator>();
            // Subscribed before the first load, so any change published from here on also rebuilds
            // the list through OnBeaconsChanged.
            EventAggregator.GetEvent<BeaconsChangedEvent>().Subscribe(OnBeaconsChanged);

            RoamingBL = IoC.Resolve<IRoamingBL>();
            // Throws when no internal beacon exists, which makes construction itself fail.
            RefreshBeacons();
            // Selects the first external beacon, or null when none were loaded.
            SelectedExternalBeacon = ExternalBeacons.FirstOrDefault();

            // The commands are created only after the data is loaded, and each receives this
            // instance.
            AddBeacon = new AddBeaconCommand(this);
            EditBeacon = new EditBeaconCommand(this);
            RemoveBeacon = new RemoveBeaconCommand(this);
        }

        #endregion

        #region Commands

        #region IsInternalBeaconUserDefined

        public bool IsInternalBeaconUserDefined
        {
            get { return _isInternalBeaconUserDefined; }
            set 
            { 
                if (_isInternalBeaconUserDefined != value)
                {
                    _isInternalBeaconUserDefined = value;
                    InvokePropertyChanged("IsInternalBeaconUserDefined");
                }
            }
        }

        #endregion

        #region AddBeacon

        public ICommand AddBeacon { get; private set; }

        #endregion

        #region EditBeacon

        public ICommand EditBeacon { get; private set; }

        #endregion

        #region RemoveBeacon

        public ICommand RemoveBeacon { get; private set; }

        #endregion

        #endregion

        #region Data Model

        #region RoamingBL

        public IRoamingBL RoamingBL { get; private set; }

        #endregion

        #region ExternalBeacons

        public ObservableCollection<BeaconDTO> ExternalBeacons
        {
            get { return _externalBeacons; }
        }

        #endregion

        #region SelectedExternalBeacon

        public BeaconDTO SelectedExternalBeacon
        {
            get { return _selectedExternalBeacon; }
            set
            {
                // No equality check here: every assignment raises change notification, even when
                // the value is the same, unlike the other setters in this class.
                _selectedExternalBeacon = value;
                InvokePropertyChanged("SelectedExternalBeacon");
            }
        }

        #endregion

        #region UserDefinedInternalBeaconAddress

        public string UserDefinedInternalBeaconAddress
        {
            get { return _userDefinedInternalBeaconAddress; }
            set 
            { 
                if (_userDefinedInternalBeaconAddress != value)
                {
                    _userDefinedInternalBeaconAddress = value;
                    InvokePropertyChanged("UserDefinedInternalBeaconAddress");
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Set by the owning view after construction. While it is null, every list change runs on
        /// the caller's thread; otherwise the change is passed to Invoke, which blocks until the
        /// dispatcher thread has run it.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// An empty or null internal list is an error here, while a null external list is passed on
        /// and rejected by OnRefreshBeacons with ArgumentNullException.
        /// </summary>
        private void RefreshBeacons()
        {
            Logger.TraceInfo("RefreshBeacons called");

            List<BeaconDTO> externalDtoList = RoamingBL.GetBeacons(BeaconType.External);
            List<BeaconDTO> internalDtoList = RoamingBL.GetBeacons(BeaconType.Internal);

            if (internalDtoList == null || internalDtoList.Count == 0)
            {
                Logger.TraceError("Internal Beacon is not defined.");
                throw new Exception(Resources.Exception_InternalBeacon_NotDefined);
            }

            RefreshBeacons(externalDtoList, internalDtoList);

            Logger.TraceInfo("Refresh beacons Completed.");
        }

        #region Methods that deal with cross-threading

        internal void AddExternalBeacon(BeaconDTO beacon)
        {
            // Null is rejected before dispatching; UpdateExternalBeacon and RemoveExternalBeacon
            // leave their null checks to the methods they dispatch.
            if (beacon == null)
            {
                Logger.TraceError("OnAddExternalBeacon: Beacon is null");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.AddExternalBeacon: {0}", beacon.Address);

            if (Dispatcher == null)
            {
                Logger.TraceInfo("Dispatcher is null, call the method directly");
                OnAddExternalBeacon(beacon);
                return;
            }

            Logger.TraceInfo("Calling OnAddExternalBeacon");
            // Invoke is synchronous, so the beacon is in the collection by the time this method
            // returns.
            Dispatcher.Invoke(new Action(
                () => 
                { 
                    OnAddExternalBeacon(beacon); 
                })
            );
        }

        private void OnAddExternalBeacon(BeaconDTO beacon)
        {
            // Appends at the end with no duplicate check, so adding the same beacon twice lists it
            // twice.
            ExternalBeacons.Add(beacon);
        }

        /// <summary>
        /// Replaces the currently selected beacon with the given one; the argument supplies only
        /// the new item, while its position comes from the selection.
        /// </summary>
        internal void UpdateExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("UpdateExternalBeacon");

            if (Dispatcher == null)
            {
                Logger.TraceInfo("Dispatcher is null, call the method directly");
                OnUpdateExternalBeacon(beacon);
                return;
            }

            Logger.TraceInfo("Calling UpdateExternalBeacon");
            Dispatcher.Invoke(new Action(
                () => 
                { 
                    OnUpdateExternalBeacon(beacon); 
                })
            );
        }

        internal void RemoveExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("RemoveExternalBeacon");

            if (Dispatcher == null)
            {
                Logger.TraceInfo("Dispatcher is null, call the method directly");
                OnRemoveExternalBeacon(beacon);
                return;
            }

            Logger.TraceInfo("Calling RemoveExternalBeacon");
            Dispatcher.Invoke(new Action(
                () => 
                { 
                    OnRemoveExternalBeacon(beacon); 
                })
            );
        }

        #endregion

        /// <summary>
        /// An invalid user-defined URL returns at once with the URL message; a valid one does not
        /// settle the result, since IsValid is then overwritten by the external beacon count check.
        /// </summary>
        protected override void ValidateInternal()
        {
            Logger.TraceInfo("BeaconViewModel.ValidateInternal");

            if (IsInternalBeaconUserDefined)
            {
                //Internal Beacon is defined by the user
                UrlValidator urlValidator = new UrlValidator();
                UrlValidationResult urlValidationResult = urlValidator.Validate(UserDefinedInternalBeaconAddress);

                IsValid = urlValidationResult == UrlValidationResult.Valid;
                InvalidReason = IsValid ? string.Empty : Resources.ManageBeaconsDialog_InternalBeacon_YouMustSpecifyAValidUrl;

                if (IsValid == false)
                {
                    return;
                }
            }

            // Count > 1 means at least two: with 0 or 1 external beacons IsValid is false, with 2
            // it is true. Example: a valid URL with one external beacon still ends invalid,
            // showing the two-beacon message.
            IsValid = (ExternalBeacons.Count > 1);
            InvalidReason = IsValid ? string.Empty : Resources.ManageBeaconsDialog_YouMustConfigureAtLeastTwoExternalBeacons;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("BeaconViewModel.SaveChangesInternal");

            //Add internal beacon according to user selection
            BeaconDTO beacon;
            // A user-defined beacon is built with only its Address set; every other field keeps
            // its default.
            if (IsInternalBeaconUserDefined)
            {
                //Beacon is user defined
                beacon = new BeaconDTO()
                            {
                                Address = UserDefinedInternalBeaconAddress
                            };
            }
            else
            {
                //Beacon is not user defined. Create a default host base url
                beacon = BeaconsController.CreateDefaultInternalBeacon();
            }

            // The internal beacon is written before the external list.
            RoamingBL.SetInternalBeacon(beacon);            

            // Only logs each external address; the loop changes nothing.
            foreach (var externalBeacon in ExternalBeacons)
            {
                Logger.TraceInfo("External Beacons List: {0} added.", externalBeacon.Address);
            }
            
            //Add external beacon collection.
            RoamingBL.SetExternalBeacons(ExternalBeacons.ToList());            

            // Called only after both the internal and the external beacons have been written.
            BeaconsController.RefreshBeacons();
        }

        #region Private Methods

        /// <summary>
        /// Same dispatch pattern as the add, update and remove methods; only the parameterless
        /// RefreshBeacons calls it.
        /// </summary>
        private void RefreshBeacons(List<BeaconDTO> externalBeaconsList, List<BeaconDTO> internalBeaconsList)
        {
            Logger.TraceInfo("RefreshBeacons");

            if (Dispatcher == null)
            {
                Logger.TraceInfo("Dispatcher is null, call the method directly");
                OnRefreshBeacons(externalBeaconsList, internalBeaconsList);
                return;
            }

            Logger.TraceInfo("Calling OnRefreshBeacons");
            Dispatcher.Invoke(new Action(
                () => 
                { 
                    OnRefreshBeacons(externalBeaconsList, internalBeaconsList); 
                })
            );
        }

        /// <summary>
        /// Handler for BeaconsChangedEvent, running on whatever thread publishes the event; the
        /// refresh is dispatched when a Dispatcher is set. Unlike the parameterless RefreshBeacons,
        /// it does not check that the internal list is non-empty.
        /// </summary>
        private void OnBeaconsChanged(BeaconsSummary beaconsSummary)
        {
            if (beaconsSummary == null)
            {
                Logger.TraceError("OnBeaconsChanged: Beacons summary is null");

                throw new ArgumentNullException("beaconsSummary");
            }

            Logger.TraceInfo("BeaconViewModel.OnBeaconsChanged: {0} internal beacons", beaconsSummary.InternalBeacons.Count);
            Logger.TraceInfo("BeaconViewModel.OnBeaconsChanged: {0} external beacons", beaconsSummary.ExternalBeacons.Count);

            if (Dispatcher == null)
            {
                Logger.TraceInfo("Dispatcher is null, call the method directly");
                OnRefreshBeacons(beaconsSummary.ExternalBeacons, beaconsSummary.InternalBeacons);
                return;
            }

            Logger.TraceInfo("Calling OnRefreshBeaconsImpl");
            Dispatcher.Invoke(new Action(
                () => 
                { 
                    OnRefreshBeacons(beaconsSummary.ExternalBeacons, beaconsSummary.InternalBeacons); 
                })
            );
        }

        /// <summary>
        /// Method to display the list of beacons
        /// </summary>
        private void OnRefreshBeacons(List<BeaconDTO> externalBeaconsList, List<BeaconDTO> internalBeaconsList)
        {
            if (externalBeaconsList == null)
            {
                Logger.TraceError("OnRefreshBeacons: external beacons list is null");
                throw new ArgumentNullException("externalBeaconsList");
            }

            if (internalBeaconsList == null)
            {
                Logger.TraceError("OnRefreshBeacons: internal beacons list is null");
                throw new ArgumentNullException("internalBeaconsList");
            }

            // Clearing and refilling replaces every item, yet SelectedExternalBeacon is not
            // reassigned here, so it keeps its previous reference.
            ExternalBeacons.Clear();

            foreach (BeaconDTO extBeacon in externalBeaconsList)
            {
                Logger.TraceInfo("Adding external beacon: [ID: {0}] [Address: {1}]", extBeacon.ID, extBeacon.Address);
                ExternalBeacons.Add(extBeacon);
            }

            // Only the first internal beacon is used; an empty list throws
            // ArgumentOutOfRangeException at this index.
            _internalBeacon = internalBeaconsList[0];
            // The flag takes the result of BeaconsController.BeaconAddressIsHostBaseUrl. The next
            // line reads the field just set through this property, so these two lines must stay in
            // this order: when the flag is true the address box gets the beacon's address, and
            // when it is false the box is cleared.
            IsInternalBeaconUserDefined = BeaconsController.BeaconAddressIsHostBaseUrl(_internalBeacon);
            UserDefinedInternalBeaconAddress = _isInternalBeaconUserDefined ? _internalBeacon.Address : string.Empty;

            Logger.TraceInfo("Adding internal beacon: [ID: {0}] [Address: {1}] [User-defined: {2}]",
                _internalBeacon.ID, _internalBeacon.Address, IsInternalBeaconUserDefined);
        }

        /// <summary>
        /// Internal method that deals with the actual update of (external) beacons in the UI
        /// </summary>
        private void OnUpdateExternalBeacon(BeaconDTO beacon)
        {
            if (beacon == null)
            {
                Logger.TraceError("OnUpdateExternalBeacon: Beacon is null.");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: {0}", beacon.Address);

            // Requires the selected beacon to be in the list. Example: with [A, B, C] and B
            // selected the index is 1; removing B leaves [A, C], and inserting at 1 gives [A, new,
            // C]. With no selection, IndexOf yields -1 and Insert throws
            // ArgumentOutOfRangeException.
            int selectedExternalBeaconIndex = ExternalBeacons.IndexOf(SelectedExternalBeacon);
            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: Index {0}", selectedExternalBeaconIndex);

            ExternalBeacons.Remove(SelectedExternalBeacon);
            ExternalBeacons.Insert(selectedExternalBeaconIndex, beacon);

            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: at Index {0} with Address '{1}'", selectedExternalBeaconIndex, ExternalBeacons[selectedExternalBeaconIndex].Address);

            // The selection moves to the new item, which raises change notification.
            SelectedExternalBeacon = ExternalBeacons[selectedExternalBeaconIndex];
        }

        private void OnRemoveExternalBeacon(BeaconDTO beacon)
        {
            if (beacon == null)
            {
                Logger.TraceError("OnRemoveExternalBeacon: Beacon is null.");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.RemoveExternalBeacon: {0}", beacon.Address);

            // Remove uses equality and does nothing when the beacon is not in the list.
            ExternalBeacons.Remove(beacon);
        }

        #endregion

        #region IAddEditRemoveListViewModel Members

        /// <summary>
        /// The setter writes the field directly, so unlike SelectedExternalBeacon it raises no
        /// change notification.
        /// </summary>
        BeaconDTO IAddEditRemoveListViewModel<BeaconDTO>.SelectedItem
        {
            get { return SelectedExternalBeacon; }
            set { _selectedExternalBeacon = value; }
        }

        bool IAddEditRemoveListViewModel<BeaconDTO>.HasSelectedItem
        {
            get { return SelectedExternalBeacon != null; }
        }

        ObservableCollection<BeaconDTO> IAddEditRemoveListViewModel<BeaconDTO>.Items
        {
            get { return ExternalBeacons; }
        }

        #endregion
    }
}
