/*
 * View model for the legacy (PNA) support dialog of one store. It holds whether PNA is enabled,
 * the store's PNA config URL, and PnaStores, a list mixing PNA-enabled store summaries, one
 * Separator and a "None" placeholder from which a default store is chosen. Initialize must run
 * after construction: it sets the current store, fills and orders the list, and picks the default
 * whose config URL matches the backend's. UpdatePnaStores keeps the list in step when enabling is
 * toggled. SaveChangesInternal then applies enable or disable first and the default store second.
 */
namespace Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.Exceptions;
    using Obrotro.DeliveryServices.Admin.LegacySupport.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.LegacySupportExtension;
    using Obrotro.DeliveryServices.Admin.LegacySupportViewExtension.Commands;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Stores.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Comparers;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    
    /// Justification: Name is self explanatory.
    [SuppressMessage("Microsoft.Design", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public class EnableLegacySupportViewModel : StoreViewModelBase
    {
        /// <summary>
        /// Enable legacy sdk support backend implementation
        /// </summary>
        private readonly ILegacySupportBL legacySupportBL;
        /// <summary>
        /// A single Separator instance, kept at most once in PnaStores just before the None entry,
        /// and found again by reference when removed.
        /// </summary>
        private readonly Separator StoresListSeparator;

        private bool isPnaSupportEnabled;
        private string pnaConfigFileUrl;
        /// <summary>
        /// Holds either a real store or the NullDefaultPnaStore placeholder, never a Separator.
        /// </summary>
        private StoreSiteSummary selectedDefaultStore;

        /// <summary>
        /// Enable legacy support
        /// </summary>
        /// <param name="storesBL"></param>
        /// <param name="messageBoxProvider"></param>
        public EnableLegacySupportViewModel(IStoresBL storesBL, IMessageBoxProvider messageBoxProvider)
            : base(storesBL, messageBoxProvider)
        {
            WindowTitle = Properties.Resources.EnableLegacySupport_Title;
            legacySupportBL = IoC.Resolve<ILegacySupportBL>();
            PnaStores = new ObservableCollection<object>();
            EnableLegacySupportCommand = new EnableLegacySupportCommand(this);
            // Placeholder meaning "no default store"; the code tells it apart from real stores
            // only by reference, and its friendly name is the text shown for that choice.
            NullDefaultPnaStore = new StoreSiteSummary { IISSiteDetails = new IISSiteDetails { FriendlyName = Properties.Resources.EnableLegacySupport_DefaultStore_None } };
            StoresListSeparator = new Separator();
            // Starts on None so the selection is set even before Initialize runs.
            SelectedDefaultStore = NullDefaultPnaStore;
        }

        /// <summary>
        /// Is enable pna support checked
        /// </summary>
        public bool IsPnaSupportEnabled
        {
            get
            {
                return isPnaSupportEnabled;
            }
            set
            {
                if (isPnaSupportEnabled != value)
                {
                    isPnaSupportEnabled = value;
                    InvokePropertyChanged("IsPnaSupportEnabled");
                }
            }
        }

        /// <summary>
        /// Pna config file url
        /// </summary>
        public string PnaConfigFileUrl
        {
            get
            {
                return pnaConfigFileUrl;
            }
            set
            {
                if (pnaConfigFileUrl != value)
                {
                    pnaConfigFileUrl = value;
                    InvokePropertyChanged("PnaConfigFileUrl");
                }
            }
        }

        /// <summary>
        /// Selected Default Store
        /// </summary> 
        public StoreSiteSummary SelectedDefaultStore
        {
            get
            {
                return selectedDefaultStore;
            }
            set
            {
                // Reference comparison, because the None placeholder is identified by identity
                // rather than by its values.
                if (!ReferenceEquals(selectedDefaultStore, value))
                {
                    selectedDefaultStore = value;
                    InvokePropertyChanged("SelectedDefaultStore");
                }
            }
        }

        /// <summary>
        /// Command to enable and disable legacy support
        /// </summary>
        public ICommand EnableLegacySupportCommand { get; set; }

        /// <summary>
        /// List of stores that have PNA enabled
        /// </summary>
        public ObservableCollection<object> PnaStores
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Null value for default store
        /// </summary>
        protected StoreSiteSummary NullDefaultPnaStore{ get; set; }

        /// <summary>
        /// Current store site id
        /// </summary>
        private long SiteId
        {
            get
            {
                // Valid only after SetStore has given the base class a StoreSummary, which
                // Initialize does.
                return StoreSummary.IISSiteDetails.Id;
            }
        }

        /// <summary>
        /// Initialize dialog view model
        /// </summary>
        /// <param name="stores">list of all store summary</param>
        /// <param name="currentStore">current store</param>
        public void Initialize(List<StoreSiteSummary> stores, StoreSiteSummary currentStore)
        {
            // Only stores already PNA-enabled are offered as default candidates, ordered by
            // friendly name with a natural string comparer.
            var pnaStores = stores.Where(store => store.IsPnaSupportEnabled)
                .OrderBy(store => store.IISSiteDetails.FriendlyName, new NaturalStringComparer()).ToList();
            SetStore(currentStore);
            // Set after SetStore, since these values come from the same current store.
            IsPnaSupportEnabled = currentStore.IsPnaSupportEnabled;
            PnaConfigFileUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(currentStore);

            // The initializer appends None after the sorted stores, so stores A and B give [A, B,
            // None], and InsertSeparator below turns it into [A, B, Separator, None].
            PnaStores = new ObservableCollection<object>(pnaStores.OfType<Object>()) { NullDefaultPnaStore };
            InsertSeparator();
            // Must follow the list build, because GetDefaultPnaStore searches PnaStores.
            SelectedDefaultStore = GetDefaultPnaStore();
        }

        /// <summary>
        /// Provided the default pna state, find default store based on config url
        /// </summary>
        /// <returns></returns>
        private StoreSiteSummary GetDefaultPnaStore()
        {
            var defaultPnaConfigUrl = legacySupportBL.GetDefaultPnaConfigUrl(SiteId);
            // A null or empty URL from the backend means no default is configured.
            if (string.IsNullOrEmpty(defaultPnaConfigUrl))
            {
                return NullDefaultPnaStore;
            }
            // OfType skips the Separator, the placeholder is excluded, and the first store whose
            // PNA config URL equals the stored default wins; with no match, None is selected.
            return PnaStores.OfType<StoreSiteSummary>()
                .Where(pnaStore => !ReferenceEquals(pnaStore, NullDefaultPnaStore))
                .Where(pnaStore => LegacySupportUtilities.GetPnaConfigUrlFromStore(pnaStore) == defaultPnaConfigUrl)
                .FirstOrDefault() ?? NullDefaultPnaStore;
        }

        /// <summary>
        /// Enable pna support will set current store to PNA list while disable will remove current store from the list
        /// </summary>
        /// <param name="pnaEnabled"></param>
        public void UpdatePnaStores(bool pnaEnabled)
        {
            // The separator is taken out first and put back after the change, so it always lands
            // just before None. Example: [None] with enabling gives [Current, None], then
            // [Current, Separator, None].
            RemoveSeparator();
            if (pnaEnabled)
            {
                // The current store goes to the top, not into its sorted position.
                PnaStores.Insert(0, StoreSummary);
                InsertSeparator();
            }
            else
            {
                // Reset default selection to none if disable current default store 
                if (ReferenceEquals(SelectedDefaultStore, StoreSummary))
                {
                    SelectedDefaultStore = NullDefaultPnaStore;
                }
                
                PnaStores.Remove(StoreSummary);
                // After disabling [Current, Separator, None], only [None] remains, so no separator
                // is added back.
                InsertSeparator();
            }
        }

        /// <summary>
        /// Save the settings
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // Enable or Disable as needed
            try
            {
                if (IsPnaSupportEnabled)
                {
                    // The site's expired-password setting is read and passed along so enabling
                    // carries it over.
                    var allowUserToChangeExpiredPassword = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(
                        StoreSummary.IISSiteDetails);

                    legacySupportBL.EnablePnaSupport(StoreSummary.IISSiteDetails, allowUserToChangeExpiredPassword);
                }
                else
                {
                    legacySupportBL.DisablePnaSupport(StoreSummary.IISSiteDetails);
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(Properties.Resources.EnableLegacySupport_EnableDisablePna_ErrorMessage);
                // The original failure is kept as the inner exception, and the default-store step
                // below never runs.
                throw new DeliveryServicesAdminException(Properties.Resources.EnableLegacySupport_EnableDisablePna_ErrorMessage, e);
            }

            try
            {
                // None clears the default; otherwise the saved default is the selected store's PNA
                // config URL, the same key GetDefaultPnaStore matches on when the dialog reopens.
                if (ReferenceEquals(SelectedDefaultStore, NullDefaultPnaStore))
                {
                    legacySupportBL.ClearDefaultPnaStore(SiteId);
                }
                else
                {
                    var defaultPnaUrl = LegacySupportUtilities.GetPnaConfigUrlFromStore(SelectedDefaultStore);
                    legacySupportBL.SetDefaultPnaStore(SiteId, defaultPnaUrl);
                }
            }
            catch (Exception e)
            {
                // Reverts the selection to None before the error is rethrown.
                SelectedDefaultStore = NullDefaultPnaStore;
                throw new DeliveryServicesAdminException(Properties.Resources.EnableLegacySupport_SetDefaultStore_ErrorMessage, e);
            }
        }

        /// <summary>
        /// Validate input.
        /// </summary>
        protected override void ValidateInternal()
        {
            // No input needs checking here, so the dialog is always valid.
            IsValid = true;
            InvalidReason = null;
        }

        /// <summary>
        /// Add separator between none and stores list
        /// </summary>
        private void InsertSeparator()
        {
            // A count above one means at least one store besides None, so a lone None gets no
            // separator.
            if (PnaStores.Count > 1)
            {
                var noneIndex = PnaStores.IndexOf(NullDefaultPnaStore);
                Logger.TraceInfo("Index of None option :{0}", noneIndex);
                // Inserting at None's index pushes None down one place, leaving the separator
                // directly before it.
                PnaStores.Insert(noneIndex, StoresListSeparator);
            }
        }

        /// <summary>
        /// Remove separator if exists
        /// </summary>
        private void RemoveSeparator()
        {
            // Remove returns false when no separator is present, so in that case nothing is
            // removed and nothing is traced.
            if (PnaStores.Remove(StoresListSeparator))
            {
                Logger.TraceInfo("Separator was removed");
            }
        }
    }
}
