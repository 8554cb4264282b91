/*
 * Hosts an MMC snap-in. On construction it fills a Unity-backed IoC container, runs PowerShell and
 * operation-mode checks that decide whether the console is enabled, and then resolves the root
 * scope node. Later, MMC passes the saved .msc bytes to OnLoadCustomData, which loads them into
 * MmcCustomDataService and works out the enabled state again from the saved side-by-side flag;
 * OnSaveCustomData serializes that service back to bytes. The custom data service keeps one known
 * key as XML and raises CustomDataChanged whenever SetProperty succeeds, and the snap-in turns
 * that event into IsModified. The container must be populated before PerformStartupChecks or any
 * property that resolves a service is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.SnapIn.Exceptions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using System.Text;
using Obrotro.DeliveryServices.Admin;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Framework.PowerShell;
using Obrotro.DeliveryServices.Admin.SnapIn.Navigation;
using Obrotro.DeliveryServices.Admin.SnapIn.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Root;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.SnapIn;

// ReSharper disable once CheckNamespace

namespace Obrotro.DeliveryServices.Admin.SnapIn
{
    /// <summary>
    /// These attributes give MMC the snap-in's identity and the node type it publishes, so changing
    /// either GUID makes MMC treat this as a different snap-in or node type.
    /// </summary>
    [SnapInSettings("{CDDCEBF0-2D45-44de-8B7D-A4F0940D46A7}", DisplayName = "Obrotro StoreFront Administration Console", Description = "Configure StoreFront using this SnapIn.", Vendor = "Obrotro Systems")]
    [PublishesNodeType("{9707B703-C350-4F2D-B7E0-CC93D9D3AB74}")]
    public class AdminConsoleSnapIn : Microsoft.ManagementConsole.SnapIn, IPluggableRootNode
    {
        // Fields
        private bool isEnabled = true;

        /// <summary>
        /// Backing field for IsRalveVanSideBySideDeployment; it is only written through that
        /// property, whose setter forwards each change to FrameworkBL.
        /// </summary>
        private bool isRalveVanSideBySideDeployment;


        /// <summary>
        /// Cache for the FrameworkBL property, filled on first use.
        /// </summary>
        private IFrameworkBL frameworkBL;

        // Constructors
        public AdminConsoleSnapIn()
        {
            // Make sure _HwndMainWindow property is initialized
            // This call should be before any XAML is created in framework
            HwndSource src = new HwndSource(0, 0, 0, 0, 0, string.Empty, IntPtr.Zero);

            Logger.TraceInfo("AdminConsoleSnapin constructor");

            // Initialise the dependency injection container
            InitializeIoC();

            try
            {
                // PerformStartupChecks resolves services from the container, so it must run after
                // InitializeIoC; it decides IsEnabled before MMC has handed over any .msc data.
                PerformStartupChecks();
                Logger.TraceInfo("AdminConsoleSnapin set root node");
                // Resolving through the container lets Unity build the node's dependencies from
                // the registrations made in PopulateIoCContainer.
                RootNode = IoC.Resolve<DeliveryServicesNode>();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, Resources.AdminConsoleSnapIn_AdminConsoleSnapIn_Error_while_creating_the_Delivery_Services_Snap_in);
                // Rethrowing makes construction fail in MMC, and TryConfigureCustomHelp is then
                // never reached.
                throw;
            }

            // Runs last because a failure here is only traced and must not stop the snap-in from
            // loading.
            TryConfigureCustomHelp();
        }



        /// <summary>
        /// PopulateIoCContainer installs a new UnityContainer first, and the instance registrations
        /// below go into that container.
        /// </summary>
        internal void InitializeIoC()
        {
            PopulateIoCContainer();


            // Set up Logging
            var eventLog = new WindowsEventLogger("Obrotro Delivery Services Admin");
            var consumers = new LogConsumerCollection(new[] { eventLog });
            // Logging goes to the Windows event log through a single consumer.
            var logger = new LoggerImpl(consumers, TimeSpan.FromMinutes(1), 10);
            IoC.RegisterInstance<Obrotro.DeliveryServices.Logging.Interfaces.ILogger>(logger);

            var loc = new LocatorImpl();
            // The locator's GetInstance<T>() forwards to IoC.Resolve, so code that uses
            // ServiceLocator gets the same singletons as this class.
            ServiceLocator.SetLocatorProvider(() => loc);

            var customDataService = new MmcCustomDataService();
            // The handler is attached before the service is registered, so every successful
            // SetProperty call made through the resolved service sets IsModified on this snap-in.
            customDataService.CustomDataChanged += new EventHandler(OnCustomDataChanged);
            IoC.RegisterInstance<IMmcCustomDataService>(customDataService);

            // Registering this instance lets other components resolve IPluggableRootNode to reach
            // RootNode, IsEnabled and the PowerShell flags.
            IoC.RegisterInstance<IPluggableRootNode>(this);
        }

        private static void PopulateIoCContainer()
        {
            var container = new UnityContainer();
            IoC.SetContainer(container);

            // With ContainerControlledLifetimeManager, Unity returns one shared instance per
            // container for each of these registrations.
            IoC.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IRegistryHelper, RegistryHelper>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IAssemblyHelper, AssemblyHelper>(new ContainerControlledLifetimeManager());

            IoC.RegisterType<ICommandRunnerFactory, CommandRunnerFactory>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IPowerShellModuleProvider, UtilsPowerShellModule>("UtilsModule", new ContainerControlledLifetimeManager());
            // Resolving the named registration right away constructs the module singleton at
            // startup; the returned instance is not kept here.
            IoC.Resolve<IPowerShellModuleProvider>("UtilsModule");
            IoC.RegisterType<IiisBL, IISBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IWindowsFeatureBL, WindowsFeatureBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<IUtilitiesBL, UtilitiesBL>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<ICertificateBL, CertificateBL>(new ContainerControlledLifetimeManager());
            // This registration has no lifetime manager, so Unity creates a new MessageBoxProvider
            // on every resolve.
            IoC.RegisterType<IMessageBoxProvider, MessageBoxProvider>();
            IoC.RegisterType<IFrameworkBL, FrameworkBL>(new ContainerControlledLifetimeManager());

            IoC.RegisterType<IPluginDiscovery, PluginDiscovery>(new ContainerControlledLifetimeManager());
            IoC.RegisterType<INavigator, Navigator>(new ContainerControlledLifetimeManager());

            // A singleton, so the Icon, Title, Message and Command set by different methods of
            // this class all land on one shared view model.
            IoC.RegisterType<ConsoleDisabledViewModel>(new ContainerControlledLifetimeManager());
        }



        /// <summary>
        /// Uses reflection to look up MMC's callback service type and its nested delegate type. If
        /// both types and the static RegisterSnapInHelpTopicCallback method exist, it binds
        /// ShowHelpTopic to that delegate and registers it for this snap-in. Any failure is traced
        /// and the default help behaviour stays in place.
        /// </summary>
        private void TryConfigureCustomHelp()
        {
            try
            {
                Assembly coreAssembly = Assembly.GetAssembly(typeof(Microsoft.ManagementConsole.SnapIn));
                Type snapinCallbackService = coreAssembly.GetType("Microsoft.ManagementConsole.SnapInCallbackService");
                // The '+' in the name is reflection syntax for a nested type.
                Type callbackType = coreAssembly.GetType("Microsoft.ManagementConsole.SnapInCallbackService+SnapInHelpTopicCallback");
                // Should only call RegisterSnapInHelpTopicCallback if we found the classes we expected. This lessens the risk of breaking
                // if MMC is updated (e.g. new or changed security checks).
                if (snapinCallbackService != null && callbackType != null)
                {
                    MethodInfo registerHelpCallbackMethodInfo = snapinCallbackService.GetMethod("RegisterSnapInHelpTopicCallback");
                    if (registerHelpCallbackMethodInfo != null)
                    {
                        // Binding by name needs ShowHelpTopic's signature to match the delegate; a
                        // mismatch throws, and the catch below handles it.
                        var showHelpTopicDelegate = Delegate.CreateDelegate(callbackType, this, "ShowHelpTopic");
                        // The target is null because the registration method is static.
                        registerHelpCallbackMethodInfo.Invoke(null, new object[] { this, showHelpTopicDelegate });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, "Error while trying to configure custom help.");
            }
        }

        /// <summary>
        /// Opens the help location with the shell; sender is not used.
        /// </summary>
        private void ShowHelpTopic(object sender)
        {
            var location = GetHelpUrl();
            Process.Start(location);
        }

        private static string GetHelpUrl()
        {
            // Only a null registry result falls back to the resource default; an empty string is
            // returned as it is.
            var location = AdminConsoleRegistry.GetHelpUrlFromRegistry();
            if (location == null)
            {
                location = Resources.AdminConsoleSnapIn_AdminConsoleSnapIn_Help_URL;
            }
            return location;
        }

        #region Data Persistence

        /// <summary>
        /// MMC calls this with the bytes stored in the .msc file. The data service is loaded first,
        /// and then the enabled state is evaluated again against that data.
        /// </summary>
        protected override void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
            Logger.TraceInfo("AdminConsoleSnapIn.OnLoadCustomData");

            try
            {
                // Always initialize the persistence service
                CustomDataService.Initialize(persistenceData);
            }
            catch (Exception ex)
            {
                // If Initialize fails, the service keeps its default MscFileData and stays
                // uninitialised, so the flag it reports reads as false.
                Logger.TraceError("An error occurred reading data from the console Msc file:\n{0}", ex);
                // Better to load the SnapIn with potentially incomplete data than to propagate the exception
            }

            // Runs even after a load failure, so the console still gets an enabled state.
            SetConsoleEnabledState();
        }



        /// <summary>
        /// Re-evaluates the enabled state from the saved side-by-side flag rather than the
        /// registry. If PowerShell is unusable, the PowerShell disabled view is set up. In
        /// multi-tenant mode the console is disabled; unlike PerformStartupChecks, this branch sets
        /// no message. If the saved flag is true, the console stays enabled only in
        /// IsolatedForPortalPages mode. In every other case it is enabled.
        /// </summary>
        internal void SetConsoleEnabledState()
        {
            Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: Checking for external configuration...");

            bool enableConsole = true;
            // CanUsePowerShell was fixed by PerformStartupChecks during construction.
            if (!CanUsePowerShell)
            {
                DisableConsoleDueToPowerShell();
                return;
            }
            else
            {
                // Multi-tenant mode always keeps the console disabled, whatever the saved flag.
                if (FrameworkBL.GetAdminConsoleOperationMode() == OperationMode.MultiTenant)
                {
                    IsEnabled = false;
                    return;
                }

                // Check to see if this is XD/SF side by side deployment
                if (Convert.ToBoolean(CustomDataService.GetValue(MscDataKey.RalveVanSideBySideDeployment)))
                {
                    Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: RalveVan side-by-side - checking for external configuration...");
                    OperationMode operationMode = FrameworkBL.GetAdminConsoleOperationMode();
                    enableConsole = operationMode == OperationMode.IsolatedForPortalPages;
                    if (!enableConsole)
                    {
                        var consoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
                        consoleDisabledViewModel.Message = Resources.ConsoleDisabled_StatusMessage_RalveVanSideBySide;
                    }
                }
            }

            Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: Setting IsEnabled to {0}", enableConsole);
            // The setter notifies FrameworkBL only when the value actually changes.
            IsEnabled = enableConsole;
        }

        protected override byte[] OnSaveCustomData(SyncStatus status)
        {
            Logger.TraceInfo("AdminConsoleSnapIn.OnSaveCustomData");
            // Returns the current data as UTF-8 XML bytes, which MMC writes into the .msc file.
            byte[] persistenceData = CustomDataService.CreateCustomData();
            return persistenceData;
        }
        #endregion

        internal IMmcCustomDataServiceInternal CustomDataService
        {
            // The cast works because the registered instance is an MmcCustomDataService, which
            // implements the internal interface; the instance registration yields the same object
            // on each call.
            get { return (IMmcCustomDataServiceInternal)IoC.Resolve<IMmcCustomDataService>(); }
        }

        private IFrameworkBL FrameworkBL
        {
            get { return frameworkBL ?? (frameworkBL = IoC.Resolve<IFrameworkBL>()); }
        }

        /// <summary>
        /// Starts as true, so a first assignment of true sends nothing to FrameworkBL; only a
        /// change, for example true to false, calls SetAdminConsoleIsEnabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            internal set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    FrameworkBL.SetAdminConsoleIsEnabled(isEnabled);
                }
            }
        }

        /// <summary>
        /// Both flags are set once in PerformStartupChecks and read later by SetConsoleEnabledState
        /// and DisableConsoleDueToPowerShell.
        /// </summary>
        public bool CanUsePowerShell { get; internal set; }
        public bool CanVerifySigningBlock { get; internal set; }

        internal bool IsRalveVanSideBySideDeployment
        {
            get { return isRalveVanSideBySideDeployment; }
            private set
            {
                if (isRalveVanSideBySideDeployment != value)
                {
                    isRalveVanSideBySideDeployment = value;
                    FrameworkBL.SetIsRalveVanSideBySideDeployment(isRalveVanSideBySideDeployment);
                }
            }
        }

        private void PerformStartupChecks()
        {

            Logger.TraceInfo("AdminConsoleSnapIn.PerformStartupChecks");
            // Reset first, so if the assembly location has no directory part, signing is treated
            // as unverifiable and PowerShell as unusable.
            CanVerifySigningBlock = false;

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (path != null)
            {
                var psCmdFactory = IoC.Resolve<ICommandRunnerFactory>();
                // Probes usability against the module script in the Cmdlets folder next to this
                // assembly.
                psCmdFactory.CheckPowerShellUsability(Path.Combine(path, "Cmdlets", "FrameworkModule.psm1"));
                CanVerifySigningBlock = psCmdFactory.CanVerifySigningBlock;
            }

            // Both conditions must hold. For example, a verifiable signature combined with an
            // unusable execution policy gives false. If signing fails, the policy check is skipped
            // by short-circuit evaluation.
            CanUsePowerShell = CanVerifySigningBlock && IoC.Resolve<ICommandRunnerFactory>().IsUsableProcessExecutionPolicy;

            if (!CanUsePowerShell)
            {
                DisableConsoleDueToPowerShell();
                return;
            }

            // The operation mode is only queried once PowerShell is known to be usable.
            OperationMode operationMode = FrameworkBL.GetAdminConsoleOperationMode();
            if (operationMode == OperationMode.MultiTenant)
            {
                IsEnabled = false;
                var consoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
                consoleDisabledViewModel.Message = Resources.ConsoleDisabled_StatusMessage_MultiTenant;
                return;
            }

            // Outside multi-tenant mode, the enabled state depends only on the side-by-side
            // registry check.
            IsEnabled = CheckXDSideBySideMode(operationMode);
        }


        /// <summary>
        /// Writes the field directly, so FrameworkBL.SetAdminConsoleIsEnabled is not called, unlike
        /// the IsEnabled setter. An unverifiable signing block gives a warning with a download
        /// command; otherwise the execution-policy error message is shown.
        /// </summary>
        private void DisableConsoleDueToPowerShell()
        {
            Logger.TraceInfo("AdminConsoleSnapIn.SetConsoleEnabledState: Unable to use PowerShell, disabling console");
            isEnabled = false;
            var consoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
            if (!CanVerifySigningBlock)
            {
                consoleDisabledViewModel.Icon = Icon.Warning;
                consoleDisabledViewModel.Title = Resources.ConsoleDisabled_StatusMessage_CodeSigningCertNotFound;
                consoleDisabledViewModel.Message = Resources.ConsoleDisabled_StatusMessage_DownloadCodeSigningCert;
                // The command ignores its parameter and only opens the download location.
                consoleDisabledViewModel.Command = new DelegateCommand<object>(_ => NavigateToDownloadCodeSigningCert());
            }
            else
            {
                consoleDisabledViewModel.Icon = Icon.Error;
                consoleDisabledViewModel.Message = Resources.ConsoleDisabled_StatusMessage_PowerShellExecutionPolicy;
            }
        }

        private void NavigateToDownloadCodeSigningCert()
        {
            Process.Start(new ProcessStartInfo(Resources.ConsoleDisabled_Download_CodeSigningCertificate_Url));
        }


        /// <summary>
        /// Reads the RalveVanSideBySide DWORD; any value above zero marks a side-by-side
        /// deployment, and a missing, zero or negative value does not. For example, 1 in a mode
        /// other than IsolatedForPortalPages returns false and sets the side-by-side message.
        /// </summary>
        private bool CheckXDSideBySideMode(OperationMode mode)
        {
            bool enableConsole = true;
            var registryHelper = IoC.Resolve<IRegistryHelper>();
            var regValue = registryHelper.GetIntFromLocalMachine("SOFTWARE\\Obrotro\\DeliveryServicesManagement", "RalveVanSideBySide");
            IsRalveVanSideBySideDeployment = regValue.HasValue && regValue.Value > 0;
            Logger.TraceInfo("AdminConsoleSnapIn.PerformStartupChecks: IsRalveVanSideBySideDeployment={0}", IsRalveVanSideBySideDeployment);


            if (IsRalveVanSideBySideDeployment)
            {
                enableConsole = mode == OperationMode.IsolatedForPortalPages;
                if (!enableConsole)
                {
                    var consoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
                    consoleDisabledViewModel.Message = Resources.ConsoleDisabled_StatusMessage_RalveVanSideBySide;
                }
                // The flag is written to the custom data only when it is true. That raises
                // CustomDataChanged and marks the console modified, while a false result leaves
                // the saved data unchanged.
                CustomDataService.SetProperty(MscDataKey.RalveVanSideBySideDeployment, IsRalveVanSideBySideDeployment);
            }

            return enableConsole;
        }


        // ReSharper disable InconsistentNaming
        ScopeNode IPluggableRootNode.RootNode
        {
            // Exposes the MMC root node through the plugin interface, using the instance
            // registered in InitializeIoC.
            get { return RootNode; }
        }
        // ReSharper restore InconsistentNaming

        #region Custom Data
        private void OnCustomDataChanged(object sender, EventArgs e)
        {
            // IsModified tells MMC that the console has unsaved changes, so OnSaveCustomData runs
            // when the user saves.
            IsModified = true;
        }
        #endregion

        // Classes
        private class LocatorImpl : IServiceLocator, IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                throw new NotImplementedException();
            }

            public object GetInstance(Type serviceType)
            {
                throw new NotImplementedException();
            }

            public object GetInstance(Type serviceType, string key)
            {
                throw new NotImplementedException();
            }

            public IEnumerable<object> GetAllInstances(Type serviceType)
            {
                throw new NotImplementedException();
            }

            public T GetInstance<T>()
            {
                // The generic overload forwards to IoC.Resolve, sharing the snap-in's container.
                return IoC.Resolve<T>();
            }

            public T GetInstance<T>(string key)
            {
                throw new NotImplementedException();
            }

            public IEnumerable<T> GetAllInstances<T>()
            {
                throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// RunInstaller makes installer tools run this class, and SnapInInstaller registers the snap-in
    /// using its attributes.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class AdminSnapInInstaller : SnapInInstaller
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdminSnapInInstaller"/> class.
        /// </summary>
        public AdminSnapInInstaller()
        {
        }
    }
}

namespace Obrotro.DeliveryServices.Admin.SnapIn.Exceptions
{
    /// <summary>
    /// Passes both the message and the inner exception to the base type unchanged.
    /// </summary>
    public class PluginLoadException : DeliveryServicesAdminException
    {
        public PluginLoadException(string message, Exception innerException)
            : base(message, innerException)
        {

        }
    }

}

namespace Obrotro.DeliveryServices.Admin.SnapIn
{
    /// <summary>
    /// An MMC data service with custom serialisation
    /// </summary>
    public class MmcCustomDataService : IMmcCustomDataServiceInternal
    {
        #region Events

        /// <summary>
        /// Raised after each successful SetProperty, even if the stored value is the same; the
        /// snap-in sets IsModified from it.
        /// </summary>
        public event EventHandler CustomDataChanged;
        #endregion

        #region Initialization
        /// <summary>
        /// The default instance lets GetValue and CreateCustomData work before Initialize, or after
        /// an Initialize that failed.
        /// </summary>
        private MscFileData mscFileData = new MscFileData();
        /// <summary>
        /// Limits Initialize to one successful call.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// A null value throws before any conversion. Other values are stored as strings through
        /// ToString, so true becomes "True". An unknown key throws ArgumentException without
        /// raising the event.
        /// </summary>
        public void SetProperty(MscDataKey propertyName, object value)
        {
            Logger.TraceInfo("Enter MmcCustomDataService.SetProperty");
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Always just convert to a string here, and throw if we can't
            var valueString = value.ToString();
            switch (propertyName)
            {
                case MscDataKey.RalveVanSideBySideDeployment:
                    mscFileData.RalveVanSideBySideDeployment = valueString;
                    break;

                default:
                    // Only RalveVanSideBySideDeployment is a known key; any other key throws
                    // before the change event is raised.
                    throw new ArgumentException(string.Format(CultureInfo.CurrentUICulture, Resources.MmcCustomDataService_Error_UnrecognisedProperty, propertyName));
            }

            // Send a notification that some custom data has changed
            if (CustomDataChanged != null)
            {
                CustomDataChanged(this, new EventArgs());
            }

            Logger.TraceInfo("Exit MmcCustomDataService.SetProperty");
        }

        public byte[] CreateCustomData()
        {
            // Serializes whatever state is current, whether it is the default or loaded data.
            return ToBytes(mscFileData);
        }

        /// <summary>
        /// A null argument throws, and a second call after a successful one throws
        /// InvalidOperationException. If deserialization throws, initialized stays false and the
        /// earlier data is kept.
        /// </summary>
        public void Initialize(byte[] persistenceData)
        {
            if (persistenceData == null)
            {
                throw new ArgumentNullException("persistenceData");
            }

            if (initialized)
            {
                throw new InvalidOperationException(Resources.MmcCustomDataService_Error_AlreadyInitialised);
            }

            // The loaded object replaces the current data as a whole.
            mscFileData = FromBytes(persistenceData);

            initialized = true;
        }

        /// <summary>
        /// For the known key, a null or empty string gives false and "True" gives true; a string
        /// that is not a boolean makes Convert.ToBoolean throw FormatException. Any other key
        /// returns null.
        /// </summary>
        public object GetValue(MscDataKey propertyName)
        {
            switch (propertyName)
            {
                case MscDataKey.RalveVanSideBySideDeployment:
                    return !String.IsNullOrEmpty(mscFileData.RalveVanSideBySideDeployment)
                        && Convert.ToBoolean(mscFileData.RalveVanSideBySideDeployment);
            }
            return null;
        }
        #endregion

        #region Persistence

        private static MscFileData FromBytes(byte[] data)
        {
            Logger.TraceInfo("Enter MscFileData.FromBytes");

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The bytes are decoded as UTF-8, matching ToBytes.
            string xmlString = Encoding.UTF8.GetString(data); 
            Logger.TraceInfo("Decoded Xml information ready to deserialize\n{0}", xmlString);

            MscFileData contents;
            using (StringReader reader = new StringReader(xmlString))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MscFileData));
                // Malformed XML makes Deserialize throw InvalidOperationException, which
                // OnLoadCustomData catches.
                contents = (MscFileData)serializer.Deserialize(xmlReader);
            }

            Logger.TraceInfo("Exit MscFileData.FromBytes");

            return contents;
        }

        private static byte[] ToBytes(MscFileData instance)
        {
            Logger.TraceInfo("Enter MscFileData.ToBytes");

            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            byte[] data;
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(MscFileData));
                // A StringWriter reports UTF-16, so the XML declaration says utf-16 even though
                // the bytes below are UTF-8; FromBytes still reads them because its StringReader
                // input ignores the declared encoding.
                serializer.Serialize(writer, instance);

                string xmlString = writer.ToString();
                Logger.TraceInfo("Serialized Xml information ready to encode\n{0}", xmlString);

                // These are the bytes MMC stores; FromBytes must decode them with the same
                // encoding.
                data = Encoding.UTF8.GetBytes(xmlString);
            }

            Logger.TraceInfo("Exit MscFileData.ToBytes");

            return data;
        }
        #endregion
    }
}
