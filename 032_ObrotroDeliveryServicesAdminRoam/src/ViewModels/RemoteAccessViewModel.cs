/*
 * Lets an admin pick a store's remote access type and the gateways it uses, keeping a full gateway
 * list, a selected subset and one default among the selected. The store is set first through
 * StoreSiteSummary, which loads its account's access type. GetGateways must run before
 * GetStoreGateways, because GetStoreGateways ticks the store's saved gateways and returns early
 * when the list is empty. Check changes flow through UpdateSelectedGatewayList, which keeps the
 * selection sorted and the default valid. Gateway change events rebuild the list while keeping
 * earlier ticks, and UpdateStore sends the selection back through RoamingBL.
 */
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Commands;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Comparers;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Practices.Composite.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.ViewModels
{
   public class RemoteAccessViewModel : ControlViewModelBase
   {
      private readonly IEventAggregator eventAggregator;

      private bool IsAGPassThroughEnabled {get;set;}

      private RemoteAccessTypeDto remoteAccessType;

      private GatewayConfigData defaultGateway;

      /// <summary>
      /// Builds a new list of every defined enum value on each read, so callers never share or
      /// alter one instance.
      /// </summary>
      public List<RemoteAccessTypeDto> RemoteAccessTypes => Enum.GetValues(typeof(RemoteAccessTypeDto)).Cast<RemoteAccessTypeDto>().ToList();

      public RemoteAccessTypeDto RemoteAccessType
      {
         get { return remoteAccessType; }
         set
         {
            // Notifications, gateway deselection and validation run only on a real change.
            if (remoteAccessType != value)
            {
               remoteAccessType = value;
               this.OnPropertyChanged(nameof(RemoteAccessType));
               this.OnPropertyChanged(nameof(RemoteAccessTypeIsNotNone));

               if (remoteAccessType == RemoteAccessTypeDto.None)
               {
                  //Deselect gateways to prevent them from being persisted
                  foreach (var g in GatewaysList)
                    g.IsChecked = false;
               }
               ValidateInternal();
               Logger.TraceInfo("RemoteAccessViewModel.RemoteAccessType set to {0}", remoteAccessType);
            }
            // Runs even when the value is unchanged, so assigning the same type again refreshes
            // the warning, for example after AuthSiteSummary has changed the pass-through flag.
            CheckForSecurityWarning();
         }
      }

      /// <summary>
      /// The warning shows only when remote access is on and pass-through is off: a type other than
      /// None with pass-through false gives true, while type None, or pass-through true, gives
      /// false.
      /// </summary>
      private void CheckForSecurityWarning()
      {
         if (!IsAGPassThroughEnabled && RemoteAccessTypeIsNotNone)
         {
            ShouldDisplayWarning = true;
            return;
         }
         ShouldDisplayWarning = false;
      }

      public bool RemoteAccessTypeIsNotNone => RemoteAccessType != RemoteAccessTypeDto.None;
      public ObservableCollection<GatewayConfigData> GatewaysList { get; set; }
      public ObservableCollection<GatewayConfigData> SelectedGatewaysList { get; set; }

      public IRoamingBL RoamingBL { get; set; }

      public RemoteAccessViewModel()
      {
         Logger.TraceInfo("RemoteAccessViewModel called");
         GatewaysList = new ObservableCollection<GatewayConfigData>();
         SelectedGatewaysList = new ObservableCollection<GatewayConfigData>();

         RoamingBL = IoC.Resolve<IRoamingBL>();

         //Subscribe to Service changed events raised by the gateway
         eventAggregator = IoC.Resolve<IEventAggregator>();
         eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(OnGatewaysChanged);
         // Set last because the setter may loop over GatewaysList and ValidateInternal reads
         // SelectedGatewaysList, so both collections must already exist.
         RemoteAccessType = RemoteAccessTypeDto.None;
      }

      private SiteSummaryBase authSiteSummary;
      ///<summary>auth summary</summary>
      public SiteSummaryBase AuthSiteSummary
       {
         get { return authSiteSummary; }
         set
         {
            if(authSiteSummary != value)
            {
               //Verify AG Passthrough
               authSiteSummary = value;
               // The new value must be non-null, since its IISSiteDetails is read at once; the
               // warning is not recomputed here, only at the next RemoteAccessType assignment.
               IsAGPassThroughEnabled = AGPassthrough.IsDeployedAndEnabled(authSiteSummary.IISSiteDetails);
               Obrotro.DeliveryServices.Admin.Utils.Logging.Logger.TraceInfo("IsAGPassThroughEnabled is set to {0}", IsAGPassThroughEnabled);
            }
         }
      }

      private StoreSiteSummary storeSiteSummary;
      ///<summary>store summary</summary>
      public StoreSiteSummary StoreSiteSummary
      {
         get
         {
            return storeSiteSummary;
         }

         set
         {
            storeSiteSummary = value;

            // Every assignment, even of the same store, looks the account up through RoamingBL;
            // the value must be non-null, and when no account is found the current access type is
            // kept.
            AccountDto account = null;
            var serviceRef = storeSiteSummary.IISSiteDetails.GetServiceRef();
            account = RoamingBL.GetAccountFromService(serviceRef);
            if (account != null)
            {
               Logger.TraceInfo("Found Account {0} with Remote Access Type {1}", account.Name, account.RemoteAccessType.ToString());
               RemoteAccessType = account.RemoteAccessType;
            }
         }
      }

      private bool shouldDisplayWarning;
      public bool ShouldDisplayWarning
      {
         get { return shouldDisplayWarning; }
         set
         {
            if (shouldDisplayWarning != value)
            {
               shouldDisplayWarning = value;
               this.OnPropertyChanged(nameof(ShouldDisplayWarning));
               Logger.TraceInfo("RemoteAccessViewModel.ShouldDisplayWarning set to {0}", shouldDisplayWarning);
            }
         }
      }

      public GatewayConfigData DefaultGateway
      {
         get { return defaultGateway; }
         set
         {
            // Marks Default on each selected gateway whose ID matches, so with A and B selected
            // and B as default, A gets false and B true; a null default or an empty selection
            // leaves the flags as they were, but notification and validation still run.
            defaultGateway = value;

            if (SelectedGatewaysList.Count > 0 && defaultGateway != null)
            {
               foreach (var selGateway in SelectedGatewaysList)
                  selGateway.Default = (selGateway.ID.Equals(defaultGateway.ID));
            }

            this.OnPropertyChanged(nameof(DefaultGateway));
            ValidateInternal();
         }
      }

      private ICommand addGatewayCommand;
      public ICommand AddGateway
      {
         get
         {
            // Created on first read and then reused, so every binding gets the same command
            // instance.
            if (addGatewayCommand == null)
               addGatewayCommand = new AddGatewayCommand(this);
            return addGatewayCommand;
         }
      }

      public void GetGateways()
      {
         SetGateways(RoamingBL.GetGateways());
      }

      /// <summary>
      /// Clears first, so null or empty input leaves an empty list; otherwise each gateway is
      /// wrapped, linked back to this view model and added in Name order using
      /// NaturalStringComparer. SelectedGatewaysList is not touched here.
      /// </summary>
      public void SetGateways(IList<GatewayDTO> gateways)
      {
         Logger.TraceInfo("RemoteAccessViewModel.GetGateways");
         GatewaysList.Clear();

         if (gateways == null || gateways.Count == 0)
         {
            Logger.TraceInfo("No Gateways found");
            return;
         }

         foreach(var gateway in gateways.OrderBy(g => g.Name, new NaturalStringComparer()))
         {
            var gw = new GatewayConfigData(gateway) { ParentViewModel = this};
            GatewaysList.Add(gw);
            Logger.TraceInfo("Added gateway '{0}' to the list", gateway.Name);
         }
         Logger.TraceInfo("No of gateways: {0}", GatewaysList.Count);
      }

      /// <summary>
      /// Clears selection and default, then ticks each listed gateway whose ID matches a RefId of
      /// the store's service, compared ordinally and case-sensitively. A missing service gives an
      /// empty ref list and so no ticks; StoreSiteSummary must be set before calling.
      /// </summary>
      public void GetStoreGateways()
      {
         Logger.TraceInfo("GetStoreGateways called");
         SelectedGatewaysList.Clear();
         DefaultGateway = null;

         //Get Service
         string serviceRef = StoreSiteSummary.IISSiteDetails.GetServiceRef();
         ServiceDTO service = RoamingBL.GetService(serviceRef);

         List<GatewayRefDto> storesGateways = service != null ? service.GatewayRefs : new List<GatewayRefDto>();

         if (storesGateways == null)
         {
            Logger.TraceInfo("No gateways are associated with the store: {0}", StoreSiteSummary.IISSiteDetails.FriendlyName);
            return;
         }

         // There is nothing to match against until GetGateways has filled the list.
         if (GatewaysList.IsNullOrEmpty()) return;

         Logger.TraceInfo("Associating gateways with store");
         //Set IsChecked status of Gateways that are associated with 'StoreSiteSummary'
         foreach (var gateway in GatewaysList)
         {
            //Find Gateways that are associated with this store
            var gwId = gateway.ID;
            // Captures this iteration's ID so the filter compares refs against the current gateway
            // only.
            bool SearchStore(GatewayRefDto storesGateway) => storesGateway.RefId.Equals(gwId, StringComparison.Ordinal);

            foreach (var storeGateway in storesGateways.Where(SearchStore))
            {
               gateway.IsChecked = true;
               // If several matching refs are flagged Default, the last one met in GatewaysList
               // order wins.
               if (storeGateway.Default) DefaultGateway = gateway;
            }
         }
         // Counts the store's refs, not how many of them matched a listed gateway.
         Logger.TraceInfo("{0} Gateways associated with stores", storesGateways.Count);
      }

      internal void OnItemCheckedChanged(GatewayConfigData changedItem)
      {
         if (changedItem == null) return;
         UpdateSelectedGatewayList(changedItem);

      }


      /// <summary>
      /// Sends the current selection, cast item by item to GatewayDTO, for the store's service;
      /// StoreSiteSummary must be set.
      /// </summary>
      internal void UpdateStore()
      {
         Logger.TraceInfo("RemoteAccessViewModel.UpdateStore");
         //Set the selected gateways for the service

         RoamingBL.SetServiceGateways(StoreSiteSummary.IISSiteDetails.GetServiceRef(),
                                       SelectedGatewaysList.Cast<GatewayDTO>().ToList());

      }

      /// <summary>
      /// Type None is always valid; otherwise at least one selected gateway and a default are
      /// needed, so one selected gateway with no default is invalid and InvalidReason gets the
      /// resource text.
      /// </summary>
      protected void ValidateInternal()
      {
         // If not required to use a gateway this turns off gateway selection and so gateway validation
         if (RemoteAccessType == RemoteAccessTypeDto.None)
         {
            IsValid = true;
         }
         else //gateway is required so validate
         {
            IsValid = SelectedGatewaysList.Count > 0 && DefaultGateway != null;
         }

         InvalidReason = IsValid? string.Empty : Resources.WizardPageRemoteAccess_AtLeastOneGatewayMustBeSelected;
      }

      /// <summary>
      /// When set, event handling is marshalled synchronously onto this dispatcher's thread with
      /// Invoke; when null it runs on the raising thread.
      /// </summary>
      internal Dispatcher Dispatcher { get; set; }

      private void OnGatewaysChanged(ServiceChangedEventArgs args)
      {
         // Ignores service changes that are not about gateways.
         if (!AdminConsoleServices.IsForGateways(args)) return;

         Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChanged: ServiceName={0}", args.ServiceName);
         // The payload must be a List<ExtendedGatewayDTO>; the direct cast throws for any other
         // type.
         var gateways = (List<ExtendedGatewayDTO>)args.Payload;

         // Dispatch if we have a dispatcher
         if (Dispatcher != null)
            Dispatcher.Invoke(() => OnGatewaysChangedImpl(gateways));
         else
            OnGatewaysChangedImpl(gateways);
      }


      /// <summary>
      /// Snapshots the IDs of all gateways and of the selected ones, rebuilds the list from the
      /// event, prunes selections whose ID vanished, re-ticks survivors on the new objects and
      /// ticks the first new gateway. Example: old A and B with A selected, new A, B and C: A is
      /// ticked again and C is ticked and added to the selection.
      /// </summary>
      private void OnGatewaysChangedImpl(IEnumerable<ExtendedGatewayDTO> gateways)
      {
         Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl");
         //Save copies of the Gateways List
         List<string> oldGateways = new List<string>();
         // IDs are copied before SetGateways clears GatewaysList.
         oldGateways.AddRange(GatewaysList.Select(gw => gw.ID).ToList());
         Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl: {0} gateways", oldGateways.Count);

         List<String> selectedGateways = new List<string>();
         selectedGateways.AddRange(SelectedGatewaysList.Select(gw => gw.ID).ToList());
         Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl: {0} selected", selectedGateways.Count);

         SetGateways(gateways.Cast<GatewayDTO>().ToList());

         //Drop selections whose gateway no longer exists
         foreach (var removed in SelectedGatewaysList.Where(s => !GatewaysList.Any(gw => gw.ID == s.ID)).ToList())
            SelectedGatewaysList.Remove(removed);
         // If the old default was pruned, the first remaining selection becomes default; an empty
         // selection clears it.
         SetDefaultGateway(DefaultGateway);

         //Set selected gateway to previous list
         foreach (var selectedGateway in selectedGateways)
         {
            // Matches by ID because SetGateways created new objects; gateways that vanished are
            // skipped.
            var gw = GatewaysList.FirstOrDefault(gw1 => gw1.ID == selectedGateway);
            if (gw != null)
               gw.IsChecked = true;
         }

         //Set new gateway to checked
         var newGateway = GatewaysList.FirstOrDefault(gw => !oldGateways.Contains(gw.ID));
         // Only the first gateway whose ID was not in the old list is ticked; if the old list was
         // empty, that is the first gateway of the new list.
         if (newGateway != null)
         {
            newGateway.IsChecked = true;
            // UpdateSelectedGatewayList skips the add if an entry with the same ID is already
            // selected.
            UpdateSelectedGatewayList(newGateway);
         }
      }

      /// <summary>
      /// Adds a ticked item or removes an unticked one by ID match, then re-sorts the selection by
      /// Name and re-applies the default; exceptions are logged and not rethrown.
      /// </summary>
      private void UpdateSelectedGatewayList(GatewayConfigData changedItem)
      {
         try
         {
            if (changedItem == null)
               return;

            var alreadyAdded = SelectedGatewaysList.FirstOrDefault(selectedGateway => selectedGateway.ID.Equals(changedItem.ID));

            // A null IsChecked counts as unticked.
            if (changedItem.IsChecked.HasValue && changedItem.IsChecked.Value == true)
            {
               if (alreadyAdded == null)
               {
                  SelectedGatewaysList.Add(changedItem);
                  Logger.TraceInfo("Added '{0}' to selected gateways list", changedItem.Name);
               }
            }
            else if (alreadyAdded != null)
            {
               //Removing selected value from list
               SelectedGatewaysList.Remove(alreadyAdded);
               Logger.TraceInfo("Removed '{0}' from GatewaysNameList", changedItem.Name);
            }

            // Kept so SetDefaultGateway can hold on to it if it is still selected.
            var previousDefaultGateway = DefaultGateway;

            var list = SelectedGatewaysList
                    .OrderBy(
                     elem => elem.Name,
                     new NaturalStringComparer()).ToList();

            // Rebuilding in place keeps the same collection instance that bindings hold.
            SelectedGatewaysList.Clear();

            foreach (var item in list)
            {
               SelectedGatewaysList.Add(item);
            }

            SetDefaultGateway(previousDefaultGateway);
         }
         catch (Exception e)
         {
            Logger.TraceException(e, "Exception in UpdateSelectedGatewayList");
         }

      }

      /// <summary>
      /// An empty selection clears the default; a null or no-longer-selected previous default is
      /// replaced by the first selected entry, which after sorting is first by Name; otherwise the
      /// selected entry with the same ID is used. Example: a selection of A and C with previous
      /// default B gives A. Each path goes through the DefaultGateway setter, so Default flags and
      /// validity are refreshed.
      /// </summary>
      private void SetDefaultGateway(GatewayConfigData previousDefaultGateway)
      {
         if (previousDefaultGateway == null)
         {
            Logger.TraceInfo("SetDefaultGateway: previous is null");
         }
         else
         {
            Logger.TraceInfo("SetDefaultGateway: previous is {0}", previousDefaultGateway.Name);
         }

         if (SelectedGatewaysList.Count <= 0)
         {
            // No item is selected
            Logger.TraceInfo("SelectedGatewaysList was empty");
            DefaultGateway = null;
         }
         else
         {
            // Set the first one as default
            if (previousDefaultGateway == null)
            {
               Logger.TraceInfo("Default gateway was null");
               DefaultGateway = SelectedGatewaysList[0];
            }
            else
            {
               var g = SelectedGatewaysList.FirstOrDefault(selectedGateway => selectedGateway.ID.Equals(previousDefaultGateway.ID));
               if (g == null)
               {
                  Logger.TraceInfo("Default gateway was removed from list");
                  DefaultGateway = SelectedGatewaysList[0];
               }
               else
               {
                  Logger.TraceInfo("Default gateway still in list");
                  DefaultGateway = g;
               }
            }
         }
      }
   }
}
