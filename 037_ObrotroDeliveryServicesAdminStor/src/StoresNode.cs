using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore;
using Obrotro.DeliveryServices.Admin.Stores.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using AdminConsoleServices = Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.AdminConsoleServices;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    [PluggableScopeNode]
    public class StoresNode : PluggableScopeNodeBase
    {
        // Identifier of the create store action.
        public const string CreateStoreId = "CreateStore";

        #region private fields

        private readonly List<StoreSiteSummary> stores = new List<StoreSiteSummary>();
        private StoresViewModel storesViewModel;
        private StoreOverviewViewModel storeOverviewViewModel;
        /// <summary>
        /// Static, so the pending wizard request is shared by every instance of this node within
        /// the process.
        /// </summary>
        private static bool showCreateWizardOnConsoleModeChange;
        private IStoresBL storesBL = null;

        #endregion

        #region Private properties

        private string NewlyCreatedStoreName { get; set; }

        #endregion

        #region Public Properties

        public SiteSummaryBase AuthContext { get; set; }

        /// <summary>
        /// Stores
        /// </summary>
        public List<StoreSiteSummary> Stores
        {
            get { return stores; }
        }

        #endregion Public Properties

        #region PluggableScopeNode methods

        /// <summary>
        /// Initialize handler.
        /// </summary>
        public override void Initialize()
        {
            Logger.TraceInfo("StoresNode.Initialize: show Create Wizard = {0}", showCreateWizardOnConsoleModeChange);
            // Register our BL
            IoC.RegisterType<IStoresBL, StoresBL>(new ContainerControlledLifetimeManager());
            // A named registration lets the certificate logic be resolved by the "Stores" key next
            // to other services' implementations.
            IoC.RegisterType<ITokenCertificateBL, StoresBL>("Stores");
            this.storesBL = IoC.Resolve<IStoresBL>();

            // Setup our overview view model
            IoC.RegisterType<StoreOverviewViewModel>(new ContainerControlledLifetimeManager());
            this.storeOverviewViewModel = IoC.Resolve<StoreOverviewViewModel>();

            // setup our view model
            IoC.RegisterType<StoresViewModel>(new ContainerControlledLifetimeManager());
            this.storesViewModel = IoC.Resolve<StoresViewModel>();

            // cache initiate farms module
            IoC.RegisterType<IPowerShellModuleProvider, FarmsPowerShellModule>("FarmsModule");
            // Resolved only to build and cache the module now; the result is discarded.
            IoC.Resolve<IPowerShellModuleProvider>("FarmsModule");

            // By registering the wizard as the controller now, we won't have to re-create the wizard object
            // each time the tool is used:
            WizardController = IoC.Resolve<CreateStoreWizardController>();

            // Inform the UI about what verbs are available (required)
            EnabledStandardVerbs = StandardVerbs.Refresh;

            // DisplayName is the title in the console tree and overview pane, and the label in the properties page
            DisplayName = Resources.StoresNode_DisplayName;

            // PluginDescription is the description in the Overview tab and the export file
            PluginDescription = Resources.FullModeBtn_Text;

            // Icons need to be packed uris so we need to create a bitmap and add an
            // icon file to a resource so we can get a packed uri of it.
            PluginIconSource = GetIconSource();

            // Attach a form view descriptions. When we navigate to a node we
            // will either show the default view (if any) or the last view that was
            // shown for that node.
            AttachTypedFormViewDescription<MMCViewHost<StoresOverviewControl>, StoresFormView>(Resources.DazzleStoresNode_Dazzle_Stores_Node);

            // Plugins can communicate with one another via the event aggregator.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(
                OnServiceChanged, ThreadOption.PublisherThread, false, // do not keep a strong reference
                args => AdminConsoleServices.IsForStores(args));

            // These subscriptions use the default options, unlike the filtered ones above and
            // below.
            EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(OnConsolePropertyChanged);
            EventAggregator.GetEvent<SetupCompleteEvent>().Subscribe(OnSetupComplete);

            EventAggregator.GetEvent<RequestShowWizardEvent>().Subscribe(OnRequestShowCreateStoreWizard);

            EventAggregator.GetEvent<ServiceCertificateCreatedEvent>().Subscribe(OnAuthCertificateCreated,
                ThreadOption.PublisherThread, false, // do not keep a strong reference
                args => AdminConsoleServices.IsForAuthentication(args));

            EventAggregator.GetEvent<ServiceCertificateChangedEvent>().Subscribe(OnAuthCertificateChanged,
                ThreadOption.PublisherThread, false, // do not keep a strong reference
                args => AdminConsoleServices.IsForAuthentication(args));

            EventAggregator.GetEvent<ServiceChangedNotificationEvent>().Subscribe(
                OnAuthServiceChanged, ThreadOption.PublisherThread, false, // do not keep a strong reference
                args => AdminConsoleServices.IsForAuthentication(args));

            SetupIcon();

            Navigator.Register(this);
        }

        /// <summary>
        /// Special code for initialising the data for this node.
        /// This is called after the initialization so we now have a Context
        /// We also then call RefreshList to find and list store sites
        /// </summary>
        public override void InitializeData()
        {
            StoresController.RefreshStoreList();
        }

        /// <summary>
        /// Called when the Extension model has determined that a new extension column needs to be added.
        /// </summary>
        protected override void SetExtensionColumns(List<GridColumnViewModel> extensionColumns)
        {
            this.storesViewModel.SetExtensionsColumns(extensionColumns);
        }

        /// <summary>
        /// Return the principle Identity column
        /// </summary>
        /// <returns></returns>
        protected override GridColumnViewModel GetIdentityColumn()
        {
            return this.storesViewModel.GetIdentityColumn();
        }

        #endregion

        #region Menu

        public override void Refresh(AsyncStatus status)
        {
            // Nothing to list until the console has entered a mode.
            if (AdminConsoleMode != OperationMode.Unknown)
            {
                StoresController.RefreshStoreList();
            }
        }

        #endregion

        #region View

        /// <summary>
        /// Called when a view is being requested for the node that this plugin is attached to.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="requestingPluginName"></param>
        /// <returns></returns>
        public override System.Windows.Controls.UserControl GetViewControl(FormView view, String requestingPluginName)
        {
            // Views are only supplied to the "Root" plugin, and only in the non-site or full admin
            // mode; anything else gets null.
            if ("Root".Equals(requestingPluginName))
            {
                if (Mode == OperationMode.InitialConfiguration)
                {
                    InitialConfigViewControl viewControl = new InitialConfigViewControl();
                    viewControl.Initialize();
                    return viewControl;
                }
                if (Mode == OperationMode.Full)
                {
                    FullConfigControl fullConfigControl = new FullConfigControl();
                    fullConfigControl.Initialize(this, view);
                    return fullConfigControl;
                }
            }
            return null;
        }

        #endregion

        #region Actions

        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            return PopulateActions();
        }

        #endregion

        #region Author Stuff

        private void OnAuthCertificateCreated(ServiceCertificateCreatedEventArgs eventArgs)
        {
            // Each store gets the new authentication signing certificate, then its own token
            // certificate is rebroadcast so other nodes can trust that store in turn.
            foreach (StoreSiteSummary store in stores)
            {
                // AuthContext is read for every store, so a certificate event that arrives before
                // the authentication service has been seen skips the add here.
                if (AuthContext != null)
                {
                    storesBL.AddAuthenticationCertificate(store.IISSiteDetails, eventArgs.ServiceId, 
                        AuthContext.ServiceTokenIssuerUrl, eventArgs.ServiceCertificateId, eventArgs.Certificate);
                }

                // Propagate the event to other Nodes that may have registered an interest. Additionally broadcast a ServiceCertificateCreatedEvent
                // for the Stores
                EventAggregator.GetEvent<ServiceCertificateCreatedEvent>()
                    .Publish(new ServiceCertificateCreatedEventArgs("Stores", CertificateUsage.RelyingPartyServiceCertificate, store.ServiceId, store.ServiceTokenCertificateId, store.ServiceTokenCertificate));
            }
            // The list is refreshed once after all stores are updated, not per store.
            StoresController.RefreshStoreList();
        }

        /// <summary>
        /// Called when the user has selected another cetificate through the admin console (certificate change).
        /// This will update DS and the Wing service.
        /// </summary>
        /// <param name="eventArgs"></param>
        private void OnAuthCertificateChanged(ServiceCertificateChangedEventArgs eventArgs)
        {
            storesBL.UpdateAuthenticationCertificate(eventArgs.ServiceCertificateId, eventArgs.Certificate);
            StoresController.RefreshStoreList();
        }

        #endregion OnAuthor Stuff

        /// <summary>
        /// Triggers whenever the stores service data has changed.
        /// </summary>
        private void OnServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            // The payload may not be a store list; that cast gives null, which is taken as an empty list.
            OnRetrieveStoresImpl(eventArgs.Payload as List<StoreSiteSummary> ?? new List<StoreSiteSummary>());

            // Context is kept as the raw payload, whatever its type.
            Context = eventArgs.Payload;

            // Mode is only raised to full here, never lowered, so an empty list leaves the current
            // mode in place.
            if (stores.Count > 0)
            {
                Logger.TraceInfo("StoresNode.OnServiceChanged: Setting Mode to Full");
                Mode = OperationMode.Full;
            }
        }

        private void OnAuthServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            AuthContext = eventArgs.Payload as SiteSummaryBase;
            // The create action depends on the authentication service being present;
            // RefreshActions rebuilds the pane so the change shows at once.
            storeOverviewViewModel.CanCreateStore = eventArgs.Payload != null;

            base.RefreshActions();
        }

        /// <summary>
        /// Stores setting once we have retrieved them.
        /// </summary>
        /// <param name="storeSiteSummaries"></param>
        private void OnRetrieveStoresImpl(IEnumerable<StoreSiteSummary> storeSiteSummaries)
        {
            // Clearing first keeps the list an exact copy of the latest payload, with no stale or
            // duplicate entries.
            stores.Clear();  // get rid of the old data
            stores.AddRange(storeSiteSummaries);

            // The new store name is passed once so the grid can pick it out, then reset so later
            // refreshes do not pick it out again.
            storesViewModel.SetStores(stores, NewlyCreatedStoreName);

            // Set to empty rather than null once the grid has used it.
            NewlyCreatedStoreName = string.Empty;
        }

        private IList<ActionsPaneItemWrapper> PopulateActions()
        {
            List<ActionsPaneItemWrapper> actions = new List<ActionsPaneItemWrapper>();

            // Only add the Create Action if the auth service is selected.
            if (AuthContext != null)
            {
                // set create store action...
                ActionsPaneItemWrapper createStoreAction = ScopeNodeActionHelper.CreateAction(
                    CreateStoreId,
                    Resources.DazzleStoresNode_Create_Store,
                    Resources.DazzleStoresNode_Create_a_new_Dazzle_Store,
                    this,
                    OnCreateNewSiteAction);

                actions.Add(createStoreAction);
            }

            return actions;
        }

        private void OnCreateNewSiteAction(object sender, SyncActionEventArgs e)
        {
            ShowCreateStoreWizard();
        }

        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnConsolePropertyChanged: {0}, {1}", args.Property, args.NewValue);
            if (args.Property == ConsoleProperty.Mode)
            {
                OnConsoleModePropertyChanged(args);
            }
        }

        private void OnConsoleModePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnConsoleModePropertyChanged: {0}", args.NewValue);
            if (args.Property != ConsoleProperty.Mode || !showCreateWizardOnConsoleModeChange)
            {
                return;
            }
            // Mode arrives as an object and is parsed by name, so a value that does not name an
            // OperationMode member throws here.
            OperationMode mode = (OperationMode)Enum.Parse(typeof(OperationMode), args.NewValue.ToString());
            if (mode != OperationMode.InitialConfiguration)
            {
                return;
            }
            ShowCreateStoreWizard();
            // The flag is cleared only after the wizard has been shown, so it appears once per
            // failed setup and the next mode change does nothing.
            showCreateWizardOnConsoleModeChange = false;
        }

        private void OnSetupComplete(SetupCompleteEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnSetupComplete: Mode={0}", Mode);
            // Full admin mode is never downgraded by a late setup-complete notification.
            if (Mode == OperationMode.Full)
            {
                return;
            }
            if (args == null)
            {
                Mode = OperationMode.InitialConfiguration;
                // A null payload means setup ended without a site, so the wizard is held back
                // until the console reports NonSiteMode.
                showCreateWizardOnConsoleModeChange = true;
            }
            else
            {
                Mode = OperationMode.Full;
            }
        }

        private void OnRequestShowCreateStoreWizard(ServiceEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnRequestShowCreateStoreWizard: {0}", args.ServiceName);
            if (AdminConsoleServices.IsForStores(args))
            {
                ShowCreateStoreWizard();
            }
        }

        private void ShowCreateStoreWizard()
        {
            Logger.TraceInfo("StoresNode.ShowCreateStoreWizard");
            ((CreateStoreWizardController)WizardController).ShowWizardOnConsoleModeChange = showCreateWizardOnConsoleModeChange;
            string captionTitle = Resources.CreateStoreServiceWizardController_ShowWizard_FormCaption;

            // show the wizard...
            if (DialogResult.OK == ShowWizard(captionTitle))
            {
                // A wizard that returns OK may still have no created store, so each step of the
                // chain is checked before the name is read.
                if (WizardController != null && WizardController.ViewModel != null && WizardController.ViewModel.Creating != null)
                {
                    Logger.TraceInfo("StoresNode.ShowCreateStoreWizard: CreatedStoreName {0}", WizardController.ViewModel.Creating.CreatedServiceName);
                    NewlyCreatedStoreName = WizardController.ViewModel.Creating.CreatedServiceName;
                }
                StoresController.RefreshStoreList();
            }
        }

        #region Private Methods

        private void SetupIcon()
        {
            // Set our icon (for the node)
            var smallIcon = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_16.png");
            // The same index serves as both the normal and the selected icon.
            int imageIndex = SnapIn.SmallImages.AddStrip(smallIcon);
            ImageIndex = imageIndex;
            SelectedImageIndex = imageIndex;

            var largeIcon = ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_32.png");
            SnapIn.LargeImages.AddStrip(largeIcon);
        }

        /// <summary>
        /// The pack URI is a resource path, not user-facing text, so it is not localized.
        /// </summary>
        [Localizable(false)]
        private static string GetIconSource()
        {
            return "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_32.png";
        }

        #endregion
    }
}
