/*
 * Backs the dialog that adds or edits one server farm, holding its name, platform and two child
 * configuration view models, of which only the one for the current platform's FarmType is read.
 * Assigning Farm rebuilds both children from its settings and reapplies the platform's transport
 * rules; changing Platform alone reapplies those rules to the current XML service child.
 * Validation checks the name against InitialFarmName and Farms, then defers to the active child.
 * Saving builds a FarmSettings from the active child and creates or updates Farm, through
 * Dispatcher when one is set.
 */
namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Threading;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

    using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
    using Obrotro.DeliveryServices.Admin.Wing.Model;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// ViewModel for the Edit Farm dialog.
    /// </summary>
    public class EditServerFarmViewModel : DialogViewModelBase
    {
        private string farmName;
        private FarmViewModel farm;
        private readonly ObservableCollection<FarmViewModel> farms = new ObservableCollection<FarmViewModel>();
        private string initialFarmName;
        private Platform platform;
        private readonly List<Platform> platforms = new List<Platform>();
        /// <summary>
        /// Replaced with a new instance by UpdateServiceViewModel whenever Farm changes, so a
        /// reference taken earlier no longer reflects what the dialog shows.
        /// </summary>
        private ConfigureXmlServiceFarmViewModel xmlServiceViewModel = new ConfigureXmlServiceFarmViewModel();
        private ConfigureAppControllerViewModel appControllerViewModel = new ConfigureAppControllerViewModel();
        private bool isReadOnly;

        /// <summary>
        /// Initializes a new instance of the <see cref="EditServerFarmViewModel"/> class.
        /// </summary>
        /// <param name="messageBoxProvider">
        /// The message box provider.
        /// </param>
        public EditServerFarmViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // Platforms[0] becomes the default, so AvailablePlatforms must hold at least one
            // entry; an empty list makes the indexer throw.
            Platforms.AddRange(Platform.AvailablePlatforms);
            // Going through the setter rather than the field applies the transport rules to the
            // initial XML service child.
            Platform = Platforms[0];
        }

        /// <summary>
        /// InitialFarmName is set before FarmName. GetFarmNameInvalidReason calls Equals on InitialFarmName,
        /// so it must be non-null once a non-empty name is validated. Farms are appended without
        /// checking for duplicates, so calling this twice lists them twice.
        /// </summary>
        public void SetFarms(ObservableCollection<FarmViewModel> initialFarms, string startingFarmName)
        {
            InitialFarmName = startingFarmName;
            FarmName = startingFarmName;
            foreach (var farm in initialFarms)
                Farms.Add(farm);
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                if (isReadOnly != value)
                {
                    isReadOnly = value;
                    // Children created later in UpdateServiceViewModel copy the flag from the
                    // field, so the setting survives a Farm change.
                    this.XmlServiceViewModel.IsReadOnly = value;
                    this.AppControllerViewModel.IsReadOnly = value;
                }
            }
        }

        public bool IsAdding { get; set; }

        public List<Platform> Platforms
        {
            get
            {
                return this.platforms;
            }
        }

        public FarmViewModel Farm
        {
            get
            {
                return this.farm;
            }
            set
            {
                if (this.farm != value)
                {
                    this.farm = value;
                    // UpdateServiceViewModel may itself assign Platform, whose setter applies the
                    // transport rules to the old XML service child before it is replaced; the two
                    // calls that follow repeat them on the new child.
                    this.UpdateServiceViewModel();
                    this.ValidateTransportTypeForPlatform();
                    this.UpdateAvailableTransportTypes();
                    this.InvokePropertyChanged("Farm");
                }
            }
        }

        public string FarmName
        {
            get
            {
                return this.farmName;
            }
            set
            {
                if (this.farmName != value)
                {
                    // The comparison uses the untrimmed value: assigning " Farm " while the field
                    // holds "Farm" stores "Farm" again and still raises FarmName.
                    this.farmName = value == null ? null : value.Trim();
                    this.InvokePropertyChanged("FarmName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the platform to be used.
        /// </summary>
        public Platform Platform
        {
            get
            {
                return this.platform;
            }
            set
            {
                if (this.platform != value)
                {
                    this.platform = value;
                    Logger.TraceInfo("EditServerFarmViewModel.Platform (set): {0}", this.platform);
                    this.ValidateTransportTypeForPlatform();
                    this.UpdateAvailableTransportTypes();

                    // PlatformIsAppController is computed from Platform and has no setter of its
                    // own, so its change is announced here.
                    this.InvokePropertyChanged("PlatformIsAppController");
                    this.InvokePropertyChanged("Platform");
                }
            }
        }

        public bool PlatformIsAppController
        {
            get
            {
                return this.Platform.FarmType == FarmType.AppController;
            }
        }

        public ConfigureAppControllerViewModel AppControllerViewModel
        {
            get
            {
                return this.appControllerViewModel;
            }
            set
            {
                if (this.appControllerViewModel != value)
                {
                    this.appControllerViewModel = value;
                    this.InvokePropertyChanged("AppControllerViewModel");
                }
            }
        }

        public ConfigureXmlServiceFarmViewModel XmlServiceViewModel
        {
            get
            {
                return this.xmlServiceViewModel;
            }
            set
            {
                if (this.xmlServiceViewModel != value)
                {
                    this.xmlServiceViewModel = value;
                    this.InvokePropertyChanged("XmlServiceViewModel");
                }
            }
        }

        /// <summary>
        /// Gets the displayed server farms.
        /// </summary>
        public ObservableCollection<FarmViewModel> Farms
        {
            get
            {
                return this.farms;
            }
        }

        public string InitialFarmName
        {
            get
            {
                return this.initialFarmName;
            }
            set
            {
                if (this.initialFarmName != value)
                {
                    // Trimmed like FarmName so the case-insensitive comparison in
                    // GetFarmNameInvalidReason is between trimmed values.
                    this.initialFarmName = value == null ? null : value.Trim();
                    this.InvokePropertyChanged("InitialFarmName");
                }
            }
        }

        /// <summary>
        /// When set, SetFarm runs the update through this dispatcher's synchronous Invoke instead
        /// of on the calling thread.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Creates fresh child view models rather than clearing the existing ones, fills the one
        /// matching the farm's platform from its FarmSettings, and leaves the other at its
        /// defaults.
        /// </summary>
        private void UpdateServiceViewModel()
        {
            var xmlServiceViewModel = new ConfigureXmlServiceFarmViewModel();
            var appControllerViewModel = new ConfigureAppControllerViewModel();
            xmlServiceViewModel.IsReadOnly = this.isReadOnly;
            appControllerViewModel.IsReadOnly = this.isReadOnly;

            if (this.farm != null)
            {
                // InitialFarmName is left untouched, so name validation still compares against the
                // name given to SetFarms.
                this.FarmName = this.Farm.Name;
                this.Platform = this.Farm.Platform;

                if (this.Platform.FarmType == FarmType.AppController)
                {
                    appControllerViewModel.Port = this.Farm.Farm.Port;
                    appControllerViewModel.TransportType.XmlServiceTransport = this.Farm.Farm.TransportType;
                    appControllerViewModel.SSLRelayPort = this.Farm.Farm.SSLRelayPort;
                    // An App Controller farm holds a single server: only the first entry is shown,
                    // or an empty string when the list is empty, so later entries are not written
                    // back on save.
                    appControllerViewModel.Server = (this.Farm.Farm.Servers.Count == 0) ? string.Empty : this.Farm.Farm.Servers[0];
                }
                else
                {
                    xmlServiceViewModel.XmlServicePort = this.Farm.Farm.Port;
                    xmlServiceViewModel.SetTransportType(this.Farm.Farm.TransportType);
                    xmlServiceViewModel.SSLRelayPort = this.Farm.Farm.SSLRelayPort;

                    // Server names are passed through DistinctPreservingOrder with a
                    // case-insensitive ordinal comparer before they are listed.
                    foreach (string server in this.Farm.Farm.Servers.DistinctPreservingOrder(StringComparer.OrdinalIgnoreCase))
                    {
                        xmlServiceViewModel.Servers.Add(server);
                    }
                }
            }
            else
            {
                // With no farm, the dialog falls back to the starting name and the first platform.
                this.FarmName = InitialFarmName;
                this.Platform = Platforms[0];
            }

            // The children are assigned only after being filled, so listeners of
            // XmlServiceViewModel and AppControllerViewModel receive complete objects.
            this.XmlServiceViewModel = xmlServiceViewModel;
            this.AppControllerViewModel = appControllerViewModel;
        }

        protected override void SaveChangesInternal()
        {
            var settings = new FarmSettings { FarmName = this.FarmName, Platform = this.Platform };
            // Only the child matching the current platform is read; values entered in the other
            // child are not saved.
            if (this.Platform.FarmType == FarmType.AppController)
            {
                settings.Servers.Add(AppControllerViewModel.Server);
                settings.Port = AppControllerViewModel.Port;
                settings.TransportType = AppControllerViewModel.TransportType.XmlServiceTransport;
                settings.SSLRelayPort = AppControllerViewModel.SSLRelayPort;
            }
            else
            {
                settings.Servers.AddRange(XmlServiceViewModel.Servers);
                settings.Port = XmlServiceViewModel.XmlServicePort;
                settings.TransportType = XmlServiceViewModel.TransportType.XmlServiceTransport;
                settings.SSLRelayPort = XmlServiceViewModel.SSLRelayPort;
            }

            this.SetFarm(settings);
        }

        private void SetFarm(FarmSettings settings)
        {
            if (this.Dispatcher != null)
            {
                // Invoke blocks until SetFarmImpl has run on the dispatcher's thread, so
                // SaveChangesInternal returns after Farm is updated.
                this.Dispatcher.Invoke(new Action(() => SetFarmImpl(settings)));
                return;
            }
            this.SetFarmImpl(settings);
        }

        private void SetFarmImpl(FarmSettings settings)
        {
            if (this.Farm == null)
            {
                // Assigning through the setter rebuilds the child view models and sets FarmName
                // and Platform from the new settings; UpdateFarm then receives the same object,
                // which keeps its own LoadBalance value.
                this.Farm = new FarmViewModel(settings);
            }
            // For an existing farm the FarmViewModel instance is kept and only its settings are
            // replaced, so the Farm setter does not run and the child view models are not rebuilt.
            this.Farm.UpdateFarm(settings);
        }

        protected override void ValidateInternal()
        {
            // Name problems are reported before configuration problems; the first reason found
            // becomes InvalidReason.
            string invalidReason = this.GetInvalidReason();
            if (invalidReason != null)
            {
                this.IsValid = false;
                this.InvalidReason = invalidReason;
                return;
            }

            if (string.IsNullOrEmpty(this.FarmName))
            {
                this.IsValid = false;
                this.InvalidReason = Resources.EditServerFarmViewModel_ValidateInternal_Enter_a_display_name;
                return;
            }

            this.IsValid = true;
        }

        private string GetInvalidReason()
        {
            string invalidReason = this.GetFarmNameInvalidReason();
            if (invalidReason != null)
            {
                return invalidReason;
            }

            // Only the active child's validity counts; an invalid entry in the other child does
            // not block the dialog.
            if (this.Platform.FarmType == FarmType.AppController)
            {
                if (!this.AppControllerViewModel.IsValid)
                {
                    return this.AppControllerViewModel.InvalidReason;
                }
            }
            else
            {
                if (!this.XmlServiceViewModel.IsValid)
                {
                    return this.XmlServiceViewModel.InvalidReason;
                }
            }

            return null;
        }

        private string GetFarmNameInvalidReason()
        {
            if (string.IsNullOrEmpty(this.FarmName))
            {
                return Resources.EditServerFarmViewModel_IsValidFarmName_Enter_a_name;
            }

            // A name matching the starting one, ignoring case, is accepted before the path and
            // duplicate checks, so renaming "Farm1" to "FARM1" passes even when Farms holds an
            // entry named "Farm1".
            if (this.InitialFarmName.Equals(this.FarmName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (!PathUtilities.IsPathNameValid(this.FarmName))
            {
                return Resources.EditServerFarmViewModel_IsValidFarmName_Enter_a_valid_display_name;
            }

            // Duplicates are found case-insensitively across every entry in Farms, so "farm2" is
            // rejected when "Farm2" is listed.
            bool exists = this.Farms.Any(existingFarm => existingFarm.Name.Equals(this.FarmName, StringComparison.OrdinalIgnoreCase));
            if (!exists)
            {
                return null;
            }
            return Resources.EditServerFarmViewModel_IsValidFarmName_The_specified_name_already_exist_Enter_a_different_name_and_try_again;
        }

        private void ValidateTransportTypeForPlatform ()
        {
            // Only the XML service child's transport is adjusted; AppControllerViewModel keeps
            // whatever transport it holds.
            if (this.XmlServiceViewModel == null || this.XmlServiceViewModel.TransportType == null)
            {
                return;
            }

            // if the platform does not support SSL relay and it was previously selected, select HTTPS
            if (this.Platform.FarmType == FarmType.AppController || this.Platform.FarmType == FarmType.PN || this.Platform.FarmType == FarmType.Services)
            {
                if (this.XmlServiceViewModel.TransportType.XmlServiceTransport == XmlServiceTransport.Relay)
                {
                    this.XmlServiceViewModel.SetTransportType(XmlServiceTransport.HTTPS);
                }
            }
        }

        private void UpdateAvailableTransportTypes ()
        {
            var availableTypes = new List<XmlServiceTransport>{
                XmlServiceTransport.HTTP, 
                XmlServiceTransport.HTTPS
            };
            // HTTP and HTTPS are offered for every platform and Relay only for Web: a Web farm
            // gets three choices, an App Controller farm two.
            if (this.Platform.FarmType == FarmType.Web)
            {
                availableTypes.Add(XmlServiceTransport.Relay);
            }
            this.XmlServiceViewModel.UpdateAvailableTransportTypes(availableTypes);
        }
    }
}
