 /*
  * Drives the stores grid. SetStores rebuilds the store list and the name and URL columns from a
  * list of site summaries, picks a selection and then pushes the columns and selection into the
  * grid control. Changes to the grid control's selected row are mapped back to a store through
  * OnGridControlVMPropertyChanged. Every change of SelectedStore publishes
  * StoreChangedNotificationEvent, with the store's site summary or with null. When Dispatcher is
  * set, the public entry points run their work synchronously on that dispatcher's thread.
  */
 using System;
 using System.Collections.Generic;
 using System.Collections.ObjectModel;
 using System.Linq;
 using System.Windows.Threading;
 using Obrotro.DeliveryServices.Admin.Presentation.Model;
 using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
 using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
 using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
 using Obrotro.DeliveryServices.Admin.Stores.Events;
 using Obrotro.DeliveryServices.Admin.Stores.Properties;
 using Obrotro.DeliveryServices.Admin.Utils;
 using Obrotro.DeliveryServices.Admin.Utils.Comparers;
 using Obrotro.DeliveryServices.Admin.Utils.Logging;

 namespace Obrotro.DeliveryServices.Admin.Stores.Model
 {
     /// <summary>
     /// Main ViewModel that drives the Stores Grid that is displayed in the Results
     /// Panel when the Stores Node is clicked in the tree.
     /// </summary>
     public class StoresViewModel : PluggableScopeNodeViewModelBase
     {
         /// <summary>
         /// Rebuilt on each SetStores call, in the same sorted order as the grid column values, so
         /// row i of each column corresponds to stores[i].
         /// </summary>
         private readonly ObservableCollection<IStoreViewModel> stores = new ObservableCollection<IStoreViewModel>();
         public const string StoreNameColumnID = "StoreNameColumn";
         public const string StoreUrlColumnID = "StoreUrlColumn";
         /// <summary>
         /// Passed to the grid control view model as the smallest column width it uses.
         /// </summary>
         private const double MininumColumnWidth = 100;
         private IStoreViewModel selectedStore;
         private GridControlViewModel gridControlVM;

         /// <summary>
         /// Constructor for the StoresViewModel
         /// </summary>
         public StoresViewModel()
             : base()
         {
             gridControlVM = new GridControlViewModel(MininumColumnWidth);
             gridControlVM.PropertyChanged += OnGridControlVMPropertyChanged;
             this.Grid = new GridViewModel();
         }

         /// <summary>
         /// Back grid selection change handler
         /// </summary>
         /// <param name="sender"></param>
         /// <param name="e"></param>
         private void OnGridControlVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
         {
             // Only changes to the selected row matter here. Other property changes of the grid
             // control are ignored.
             if (e.PropertyName.Equals("SelectedDisplayItem"))
             {
                 // The values are looked up by column display name, which matches the Name given
                 // to the columns in SetStoresImpl.
                 string storeName = gridControlVM.GetSelectedItemValue(Resources.StoresListControl_Name);
                 string storeUrl = gridControlVM.GetSelectedItemValue(Resources.StoresListControl_Store_URL);

                 // With no row values there is nothing to match, so the current selection is kept.
                 if (string.IsNullOrEmpty(storeName) && string.IsNullOrEmpty(storeUrl))
                     return;

                 // Both the name and the URL must match, and the loop takes the first such store.
                 // If no store matches, SelectedStore is left unchanged.
                 foreach (var store in stores.Where(store => store.FriendlyName.Equals(storeName) && store.Url.Equals(storeUrl)))
                 {
                     SelectedStore = store;
                     break;
                 }
             }
         }

         /// <summary>
         /// When set, SetStores and SetExtensionsColumns marshal their work onto this dispatcher.
         /// When null, they run on the caller's thread.
         /// </summary>
         internal Dispatcher Dispatcher { get; set; }

         /// <summary>
         /// The collection of Store ViewModels, one for each physical site hosting the store.
         /// </summary>
         public ObservableCollection<IStoreViewModel> Stores { get { return stores; } }

         /// <summary>
         /// The ViewModel for the grid control.
         /// </summary>
         public GridControlViewModel GridControlVM
         {
             get
             {
                 return gridControlVM;
             }

             set
             {
                 if (gridControlVM != value)
                 {
                     gridControlVM = value;
                     RaisePropertyChanged("GridControlVM");
                 }
             }
         }

         /// <summary>
         /// The currently selected store
         /// </summary>
         public IStoreViewModel SelectedStore
         {
             get
             {
                 return selectedStore;
             }

             set
             {
                 // Assigning the same reference raises nothing, which keeps the event from being
                 // republished for an unchanged selection.
                 if (selectedStore != value)
                 {
                     selectedStore = value;
                     RaisePropertyChanged("SelectedStore");
                     // A cleared selection publishes null, so subscribers must accept a null
                     // summary.
                     var eventValue = selectedStore != null ? selectedStore.SiteSummary : null;
                     this.EventAggregator.GetEvent<StoreChangedNotificationEvent>().Publish(eventValue);
                 }
             }
         }

         /// <summary>
         /// This is the grid ViewModel that has list of columns, values...
         /// </summary>
         private GridViewModel Grid { get; set; }

         /// <summary>
         /// Method that checks whether the service event is meant for Stores.
         /// </summary>
         /// <param name="eventArgs"></param>
         /// <returns></returns>
         protected override bool IsForMe(ServiceEventArgs eventArgs)
         {
             return AdminConsoleServices.IsForStores(eventArgs);
         }

         /// <summary>
         /// Sets the stores from a list of StoreSiteSummary instances.
         /// This is utilized to populate both the grid and tree.
         /// </summary>
         /// <param name="storeSummaries"></param>
         /// <param name="storeNameForSelection"></param>
         internal void SetStores(List<StoreSiteSummary> storeSummaries, string storeNameForSelection)
         {
             // Invoke blocks the caller until the store list and grid have been rebuilt.
             if (Dispatcher != null)
                 Dispatcher.Invoke(new Action(() => SetStoresImpl(storeSummaries, storeNameForSelection)));
             else
                 SetStoresImpl(storeSummaries, storeNameForSelection);
         }

         internal void SetExtensionsColumns(List<GridColumnViewModel> extensionColumns)
         {
             Logger.TraceInfo("SetExtensionsGrid called");
             if (Dispatcher != null)
                 Dispatcher.Invoke(new Action(() => SetExtensionsGridImpl(extensionColumns)));
             else
                 SetExtensionsGridImpl(extensionColumns);
         }

         internal GridColumnViewModel GetIdentityColumn()
         {
             return Grid.GetIdentityColumn();
         }
         private void SetExtensionsGridImpl(List<GridColumnViewModel> extensionColumns)
         {
             // Unlike SetStoresImpl, this path does not call Grid.ResetColumns first, so the given
             // columns are added or updated alongside the existing ones.
             ResetStoresGrid(extensionColumns);
         }

         private void SetStoresImpl(List<StoreSiteSummary> storeSummaries, string storeNameForSelection)
         {
             // The explicit name wins; otherwise the current selection's name is kept. For
             // example, an empty argument with "Store B" selected gives "Store B". This must be
             // read before SelectedStore is cleared below.
             var storeNameToSelect = string.Empty;

             if (string.IsNullOrEmpty(storeNameForSelection))
             {
                 if (SelectedStore != null && !string.IsNullOrEmpty(SelectedStore.FriendlyName))
                     storeNameToSelect = SelectedStore.FriendlyName;
             }
             else
                 storeNameToSelect = storeNameForSelection;

             Logger.TraceInfo("Store to Select: {0}", storeNameToSelect);

             stores.Clear();

             var nameColumn = new GridColumnViewModel(StoreNameColumnID) { Name = Resources.StoresListControl_Name };
             var urlColumn = new GridColumnViewModel(StoreUrlColumnID) { Name = Resources.StoresListControl_Store_URL };

             // One pass fills the store list and both columns, all in the same
             // NaturalStringComparer order by friendly name.
             foreach (var summary in storeSummaries.OrderBy(s => s.IISSiteDetails.FriendlyName, new NaturalStringComparer()))
             {
                 stores.Add(new StoreViewModel(summary));
                 nameColumn.AddValue(summary.IISSiteDetails.FriendlyName);
                 urlColumn.AddValue(summary.Url);
             }

             Grid.ResetColumns();
             // Without this reset, SelectedStore would still point at a view model from the old
             // list, and the fallback to stores[0] would never run. It also publishes a null
             // summary.
             SelectedStore = null;

             if (stores.Count > 0)
             {
                 if (!string.IsNullOrEmpty(storeNameToSelect))
                 {
                     // The match is by name only. If several sites share a name, the first one in
                     // sorted order is chosen.
                     foreach (var store in stores.Where(store => store.FriendlyName.Equals(storeNameToSelect)))
                     {
                         SelectedStore = store;
                         break;
                     }
                 }

                 // If the wanted name was empty or not found, the first store is selected. An
                 // empty list leaves the selection null.
                 if (SelectedStore == null)
                     SelectedStore = stores[0];
             }

             // The grid is built after the selection is chosen, so ResetStoresGrid can mark the
             // selected row.
             ResetStoresGrid(new List<GridColumnViewModel> { nameColumn, urlColumn });
             IsLoading = false;
             // A successful load clears the loading flag and any earlier refresh error.
             RefreshErrorViewModel = null;
         }

         private void ResetStoresGrid(List<GridColumnViewModel> columns)
         {
             Logger.TraceInfo("ResetStoresGrid called.");
             foreach (GridColumnViewModel column in columns)
             {
                 Grid.AddUpdateColumn(column);
             }

             // The identity column is named by display name, the same resource used for the name
             // column in SetStoresImpl.
             Grid.SetIdentityColumn(Resources.StoresListControl_Name);
             this.GridControlVM.SetGrid(Grid);

             // The row is selected by URL value. If this raises SelectedDisplayItem, the handler
             // resolves the row's name and URL back to a store, and the equality check in
             // SelectedStore suppresses a repeat event when that is the same store.
             if (SelectedStore != null)
                 GridControlVM.SetSelectedItem(Resources.StoresListControl_Store_URL, SelectedStore.Url);
         }
     }
 }
