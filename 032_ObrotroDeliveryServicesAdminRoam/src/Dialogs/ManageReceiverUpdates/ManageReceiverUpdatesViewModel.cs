/*
 * Lets the user choose how receivers of one store get updates: updater plugins, a merchandising
 * server URL, or no updater. Assigning StoreSummary drives everything. It loads the services and
 * the store's account through IRoamingBL, checks plugins on ObrotroUpdater, and picks the current
 * UpdaterType. Validation and saving switch on that UpdaterType and call the matching RoamingBL
 * setter with the store's service ref. StoreSummary must therefore be set before validating or
 * saving, because UpdaterType stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Controls;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Model;
using Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Roaming.StoreExtensions.Dialogs.ManageReceiverUpdates
{
    public class ManageReceiverUpdatesViewModel : DialogViewModelBase
    {
        #region Const
        /// <summary>
        /// The order is significant. UpdateViewModelFromStoreSummary selects entries by index, with
        /// 0 as the plugin updater, 1 as merchandising server and 2 as none, so reordering changes
        /// what a loaded account maps to. Being static, the captions are read from Resources once,
        /// when the class is first initialized, and the same instances are shared by every dialog.
        /// </summary>
        private static readonly List<UpdaterType> updaterTypes = new List<UpdaterType>
                                                                     {
                                                                         new UpdaterType
                                                                             {
                                                                                 Caption =
                                                                                     Resources
                                                                                     .
                                                                                     ManageReceiverUpdates_DialogUpdaterLabelObrotro_Text,
                                                                                 Type =
                                                                                     UpdaterTypeDto.Obrotro
                                                                             },
                                                                         new UpdaterType
                                                                             {
                                                                                 Caption =
                                                                                     Resources
                                                                                     .
                                                                                     ManageReceiverUpdates_DialogUpdaterLabelMerchandisingServer_Text
                                                                                     ,
                                                                                 Type =
                                                                                     UpdaterTypeDto.MerchandisingServer
                                                                             },
                                                                         new UpdaterType
                                                                             {
                                                                                 Caption =
                                                                                     Resources
                                                                                     .ManageReceiverUpdates_DialogUpdaterLabelNone_Text,
                                                                                 Type = UpdaterTypeDto.None
                                                                             }
                                                                     };
        #endregion

        #region Fields
        /// <summary>
        /// Holds the result of the last GetServices call, so the merchandising server lookup reuses
        /// it instead of querying again.
        /// </summary>
        private List<ServiceDTO> Services { get; set; }

        private UpdaterType selectedUpdaterType;
        private StoreSiteSummary storeSiteSummary;
        /// <summary>
        /// Stays null when no service matches the store's service ref, and SaveChangesInternal then
        /// refuses to save.
        /// </summary>
        private ServiceDTO storeService;
        /// <summary>
        /// Null when RoamingBL returns no account for the store. In that case no plugins are
        /// checked and the plugin updater is preselected.
        /// </summary>
        private AccountDto storeAccount;
        #endregion

        #region Interface
        private IRoamingBL RoamingBL { get; set; }

        public StoreSiteSummary StoreSummary
        {
            get { return storeSiteSummary; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                storeSiteSummary = value;
                // Every assignment reloads services and account data through RoamingBL. Setting it
                // again redoes those calls and re-applies plug-in checks onto the same
                // ObrotroUpdater instance.
                UpdateViewModelFromStoreSummary();
            }
        }

        /// <summary>
        /// RoamingBL is resolved here, before StoreSummary can be assigned, because the
        /// StoreSummary setter calls it immediately.
        /// </summary>
        public ManageReceiverUpdatesViewModel(IMessageBoxProvider provider)
            : base(provider)
        {
            WindowTitle = Resources.ManageReceiverUpdates_DialogTitle_Text;
            Description = Resources.ManageReceiverUpdates_DialogDescription_Text;
            Title = Resources.ManageReceiverUpdates_DialogTitle_Text;

            ObrotroUpdater = IoC.Resolve<ObrotroUpdaterViewModel>();
            MerchandisingServerUpdater = IoC.Resolve<MerchandisingServerUpdaterViewModel>();
            RoamingBL = IoC.Resolve<IRoamingBL>();
        }

        public ObrotroUpdaterViewModel ObrotroUpdater { get; private set; }

        public MerchandisingServerUpdaterViewModel MerchandisingServerUpdater { get; private set; }

        public List<UpdaterType> UpdaterTypes
        {
            get { return updaterTypes; }
        }

        /// <summary>
        /// A null assignment is ignored, so once set the selection never returns to null. Only the
        /// Type is compared, not the Caption. For example, with updaterTypes[0] selected, assigning
        /// updaterTypes[1] changes the Type, stores it and raises all three notifications.
        /// Reassigning updaterTypes[0] changes nothing and raises none.
        /// </summary>
        public UpdaterType UpdaterType
        {
            get { return selectedUpdaterType; }
            set
            {
                if (value == null) return;
                if (selectedUpdaterType == null || selectedUpdaterType.Type != value.Type)
                {
                    selectedUpdaterType = value;
                    InvokePropertyChanged("IsObrotroUpdaterType");
                    InvokePropertyChanged("IsMerchandisingServerUpdaterType");
                    InvokePropertyChanged("UpdaterType");     
                }
            }
        }

        /// <summary>
        /// Reads UpdaterType.Type directly, so it needs UpdaterType to be set first.
        /// </summary>
        public Boolean IsObrotroUpdaterType
        {
            get { return UpdaterType.Type == UpdaterTypeDto.Obrotro; }
        }

        public Boolean IsMerchandisingServerUpdaterType
        {
            get { return UpdaterType.Type == UpdaterTypeDto.MerchandisingServer; }
        }
        #endregion

        protected override void ValidateInternal()
        {
            // Only the plugin updater is asked to Validate before its state is copied; the
            // merchandising server updater's IsValid and InvalidReason are read as they are.
            // Choosing no updater is always valid.
            switch(UpdaterType.Type)
            {
                case UpdaterTypeDto.Obrotro:
                    ObrotroUpdater.Validate();
                    IsValid = ObrotroUpdater.IsValid;
                    InvalidReason = ObrotroUpdater.InvalidReason;
                    break;
                case UpdaterTypeDto.MerchandisingServer:
                    IsValid = MerchandisingServerUpdater.IsValid;
                    InvalidReason = MerchandisingServerUpdater.InvalidReason;
                    break;
                case UpdaterTypeDto.None:
                default:
                    IsValid = true;
                    InvalidReason = null;
                    break;
            }
        }

        protected override void SaveChangesInternal()
        {
            // storeService is null when the loaded store had no matching service, and the
            // exception is thrown before any RoamingBL call is made.
            if(storeService == null)
            {
                throw new DeliveryServicesAdminException(Resources.ManageReceiverUpdates_ServiceRecordUpdateFailed_Exception);
            }
            switch(UpdaterType.Type)
            {
                case UpdaterTypeDto.Obrotro:
                    // Only the Ids of checked plugins are sent. The hidden online plugin counts
                    // too, since UpdateCheckedPlugins checks it; with it and one other plugin
                    // checked, a list of two Ids is passed. An empty list is passed unchanged if
                    // nothing is checked.
                    var selectedPlugins = ObrotroUpdater.Plugins.Where(p => p.IsChecked).ToList();
                    Logger.TraceInfo("[ManageReceiverUpdatesViewModel.SaveChangesInternal] # plugins selected {0}", selectedPlugins.Count);
                    foreach (var plugin in selectedPlugins)
                    {
                        Logger.TraceInfo("[ManageReceiverUpdatesViewModel.SaveChangesInternal] selected plugin '{0}', {1}", plugin.Name, plugin.Id);
                    }
                    RoamingBL.SetAccountReceiverObrotroUpdater(storeService.ServiceRef, selectedPlugins.Select(p => p.Id).ToList());
                    break;
                case UpdaterTypeDto.MerchandisingServer:
                    // trim all trailing slashes on the uri
                    MerchandisingServerUpdater.ServerUrl = MerchandisingServerUpdater.ServerUrl.TrimEnd('/');
                    Logger.TraceInfo("[ManageReceiverUpdatesViewModel.SaveChangesInternal] selected merchandising server, Url {0}", 
                        MerchandisingServerUpdater.ServerUrl);
                    RoamingBL.SetAccountReceiverMerchandisingServerUpdater(storeService.ServiceRef, MerchandisingServerUpdater.ServerUrl);
                    break;
                case UpdaterTypeDto.None:
                default:
                    Logger.TraceInfo("[ManageReceiverUpdatesViewModel.SaveChangesInternal] no updating selected");
                    // The default branch also covers any UpdaterTypeDto value not listed, treating
                    // it as no updater.
                    RoamingBL.SetAccountNoReceiverUpdater(storeService.ServiceRef);
                    break;
            }
        }

        private void UpdateViewModelFromStoreSummary()
        {
            // The service ref of the store's IIS site is the key used for both the service lookup
            // and the account lookup.
            var storeServiceRef = StoreSummary.IISSiteDetails.GetServiceRef();

            Services = RoamingBL.GetServices();
            // FirstOrDefault keeps the first match if several services share the ref, and gives
            // null if none do.
            storeService = Services.FirstOrDefault(s => s.ServiceRef == storeServiceRef);
            if (storeService == null)
            {
                Logger.TraceError("[ManageReceiverUpdatesViewModel.ctor] No Service found for Store '{0}', silently continue", storeServiceRef);
            }

            storeAccount = RoamingBL.GetAccountFromService(storeServiceRef);
            if (storeAccount == null)
            {
                Logger.TraceError("[ManageReceiverUpdatesViewModel] No Account found for Store '{0}', silently continue", storeServiceRef);
            }

            // Both records are needed: the plugin checks read the account, and saving needs the
            // service. If either is missing, the plugin updater is preselected without touching
            // any plugin state.
            if (storeService != null && storeAccount != null)
            {
                // Plugins are checked before UpdaterType is assigned, so their state is already in
                // place when the selection raises its notifications.
                UpdateCheckedPlugins();
                switch (storeAccount.UpdaterType)
                {
                    case UpdaterTypeDto.Obrotro:
                        UpdaterType = updaterTypes[0];
                        break;
                    case UpdaterTypeDto.MerchandisingServer:
                        // The setter only notifies when the Type changes, so the URL is set after
                        // it and regardless of whether a notification was raised.
                        UpdaterType = updaterTypes[1];
                        // The server URL is taken from the first service that is both annotated on
                        // the account and of type MerchandisingServer. If there is none, it is
                        // set to an empty string, not null.
                        var serviceDto = Services.FirstOrDefault(svc => storeAccount.AnnotatedServices.Any(ans => ans.ServiceRef == svc.ServiceRef) 
                            && svc.ServiceType == ServiceType.MerchandisingServer);
                        MerchandisingServerUpdater.ServerUrl = serviceDto == null ? string.Empty : serviceDto.Address;
                        break;
                    case UpdaterTypeDto.None:
                    default:
                        UpdaterType = updaterTypes[2];
                        break;
                }
            }
            else
            {
                UpdaterType = UpdaterTypes[0];
            }
        }

        private void UpdateCheckedPlugins()
        {
            // FullVPN is the only RemoteAccessType that forces the secure access plugin on.
            var isSpiEnabled = storeAccount.RemoteAccessType == RemoteAccessTypeDto.FullVPN;
            foreach (var plugin in ObrotroUpdater.Plugins)
            {
                // Each stored plugin string is parsed with new Guid, which throws FormatException
                // for a string that is not a valid GUID, and Guid equality ignores letter case. A
                // plugin whose Id is not listed on the account keeps the IsChecked value it
                // already had.
                if (storeAccount.MetaData.Plugins.Any(p => plugin.Id == new Guid(p)))
                {
                    plugin.IsChecked = true;
                }
                // enable always online updates
                if (plugin.Id == ObrotroUpdaterPlugin.OnlinePluginGuid)
                {
                    plugin.IsChecked = true;
                    plugin.IsEnabled = false;
                    plugin.IsVisible = false;
                }
                // Unlike the online plugin, the secure access plugin stays visible but is locked
                // as checked while remote access is FullVPN.
                if (isSpiEnabled && plugin.Id == ObrotroUpdaterPlugin.SecureAccessPluginGuid)
                {
                    plugin.IsChecked = true;
                    plugin.IsEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Pairs an UpdaterTypeDto with its display caption for the dialog's selection list.
    /// </summary>
    public class UpdaterType
    {
        public UpdaterTypeDto Type { get; set; }
        public string Caption { get; set; }

        /// <summary>
        /// The exact-type check means an instance of a derived class never equals an UpdaterType.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(UpdaterType)) return false;
            return Equals((UpdaterType)obj);
        }

        public bool Equals(UpdaterType other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Both Type and Caption must match, which is stricter than the UpdaterType setter,
            // since that compares Type only.
            return Equals(other.Type, Type) && Equals(other.Caption, Caption);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap on overflow instead of throwing. For example, a
                // Type hashing to 2 contributes 794 before being XORed with the Caption's hash. A
                // null Caption contributes 0.
                return (Type.GetHashCode() * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
            }
        }
    }
}
