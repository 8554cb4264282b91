using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service.Exceptions;
using Obrotro.DeliveryServices.ClusterService.Service.Properties;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ClusterService.Service
{
    /// <summary>
    /// Interface for communication between server and machine
    /// </summary>
    [ServiceBehavior(
    InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ServiceImpl : IClusterJoin, IWcfServiceControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceImpl"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public ServiceImpl(ServiceControlSettings settings)
        {
            // One instance serves every call, and calls run one at a time
            // (InstanceContextMode.Single with ConcurrencyMode.Single). So this constructor runs
            // once and the controller's state is shared across join sessions.
            Logger.TraceVerbose("[ServiceImpl::Initialize] Initializing");

            // This is stored in a static, so the last constructed instance sets the version that
            // every compatibility check compares against.
            LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;

            Settings = settings;

            // The container must be set up before either Resolve call below, or they fail.
            IoCHelper.Instance.SetupIoC();

            // The client proxy factory gets this service's own endpoint URI before the controller
            // is resolved.
            IoC.Resolve<ClientProxy.IClientProxyFactory>().RemoteServiceUri = Settings.Endpoint.Uri;

            this.ServiceController = IoC.Resolve<ServiceController>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the version of the platform installed on this machine.
        /// </summary>
        private static Version LocalPlatformVersion { get; set; }

        /// <summary>
        /// The service controller object
        /// </summary>
        private ServiceController ServiceController {
            get;
            set;
        }

        #endregion

        #region Methods (IClusterJoin)

        /// <summary>
        /// Respond to Joiners authorization request 
        /// </summary>
        public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest)
        {
            // Each operation checks the caller's version first, so a caller with a missing or
            // different version never reaches the controller.
            VerifyVersionCompatibility();
            return this.ServiceController.DoAuthorization(clusterRequest);
        }

        /// <summary>
        /// Get cluster details
        /// </summary>
        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            VerifyVersionCompatibility();
            return this.ServiceController.GetClusterDetails(clusterRequest);
        }

        /// <summary>
        /// Confirm Joiner configuration is successful
        /// </summary>
        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            VerifyVersionCompatibility();
            return this.ServiceController.ConfirmJoinerSetup(clusterRequest);
        }

        /// <summary>
        /// Confirm Joiner cluster setup is complete
        /// </summary>
        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            VerifyVersionCompatibility();
            return this.ServiceController.ConfirmSetupComplete(clusterRequest);
        }

        #endregion

        #region Method (verify version compatibility)

        /// <summary>
        /// Verify the compatibility of the local and remote versions.
        /// </summary>
        private static void VerifyVersionCompatibility()
        {
            // OperationContext.Current is set only while a WCF call is being handled, so this must
            // be called only from inside a service operation.
            ServiceUtilities.VerifyVersionCompatibility(LocalPlatformVersion, OperationContext.Current.IncomingMessageHeaders);
        }

        #endregion

        #region IWcfServiceControl reflection methods

        /// <summary>
        /// Gets the configuration settings
        /// </summary>
        public ServiceControlSettings Settings { get; private set; }

        /// <summary>
        /// Executes when service is stopping
        /// </summary>
        public void OnStopping() { }

        /// <summary>
        /// Executes when service host is created
        /// </summary>
        public void OnServiceHostCreated(ServiceHost host)
        {
            Logger.TraceVerbose("[ServiceImpl::OnServiceHostCreated] WCF service is {0} enabled", Settings.Enabled ? "" : " not");

            // The IClusterJoin endpoint is added here from the settings, not from the application
            // config file.
            host.AddServiceEndpoint(typeof(IClusterJoin), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);

            host.IncludeExceptionDetailInFaults(false);

            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
        }

        /// <summary>
        /// Called on created; not supported, the settings are passed to the constructor.
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            // Settings come only through the constructor, so this hook must not be used.
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// Service state
    /// </summary>
    public enum ServiceState
    {
        Idle,
        JoinInitiated,
        Authorizing,
        PasscodeMismatch,
        Authorized,
        GettingDetails,
        ConfiguringJoiner,
        AwaitingJoinerConfirmation,
        ConfirmingJoinerConfiguration,
        AuthorizerConfiguring,
        Timeout,
        Success,
        Failure
    }
}
