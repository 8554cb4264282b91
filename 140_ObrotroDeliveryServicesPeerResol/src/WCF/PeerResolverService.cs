using System;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;
using Obrotro.DeliveryServices.PeerResolutionService.Registration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PeerResolutionService.WCF
{
    /// <summary>
    /// One instance serves every call on many threads at once, so shared state must be guarded; the
    /// Registrar is expected to handle its own concurrency.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PeerResolverService : IPeerResolverContract, IWcfServiceControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pnrsSettings">The peer name resolver service settings.</param>
        public PeerResolverService(ServiceControlSettings pnrsSettings)
        {
            Settings = pnrsSettings;
        }

        #region Properties

        // Used to guard access to the Registrar
        private readonly object serviceLock = new object();

        /// <summary>
        /// The Registrar for the service
        /// </summary>
        private Registrar Registrar { get; set; }

        /// <summary>
        /// The authorizer for this service.
        /// </summary>
        private Authorizer AccessAuthorization { get; set; }

        /// <summary>
        /// The public role that is required to access this service.
        /// </summary>
        public const string PeerResolverAccessRoleName = "accessPnrs";

        /// <summary>
        /// Gets or sets the refresh interval of a peer registration.
        /// </summary>
        /// <value>The refresh interval.</value>
        public TimeSpan RefreshInterval
        {
            get { return refreshInterval; }
            set
            {
                if(value < TimeSpan.Zero)
                {
                    // A zero interval is accepted; only negative values are rejected, before the
                    // lock is taken.
                    throw new ArgumentOutOfRangeException("value", value, Resources.NegativeRefreshInterval);
                }

                // The lock keeps a write from overlapping others, but the getter reads without it,
                // so callers may see the old value briefly.
                lock(serviceLock)
                {
                    refreshInterval = value;
                }
            }
        }
        /// <summary>
        /// Default applied to every add, update and refresh until the setter changes it.
        /// </summary>
        private TimeSpan refreshInterval = TimeSpan.FromMinutes(10);
        #endregion Properties

        #region IPeerResolverContract Members

        /// <summary>
        /// Registers the specified registration information.
        /// </summary>
        /// <param name="registerInfo">The registration information.</param>
        /// <returns>Registration Response information</returns>
        public RegisterResponseInfo Register(RegisterInfo registerInfo)
        {
            // The role check comes first so an unauthorized caller never touches the Registrar. If
            // the host was created with the service disabled, AccessAuthorization and Registrar
            // stay null and this call throws.
            AccessAuthorization.Demand();
            // The interval is read once per call, so a concurrent change affects only later
            // registrations.
            return Registrar.AddRegistration(registerInfo, RefreshInterval);
        }

        /// <summary>
        /// Updates the specified update information.
        /// </summary>
        /// <param name="updateInfo">The update information.</param>
        /// <returns>Update Response information</returns>
        public RegisterResponseInfo Update(UpdateInfo updateInfo)
        {
            AccessAuthorization.Demand();
            return Registrar.UpdateRegistration(updateInfo, RefreshInterval);
        }

        /// <summary>
        /// Resolves the specified resolve information.
        /// </summary>
        /// <param name="resolveInfo">The resolve information.</param>
        /// <returns>Resolve Response information</returns>
        public ResolveResponseInfo Resolve(ResolveInfo resolveInfo)
        {
            AccessAuthorization.Demand();
            return Registrar.Resolve(resolveInfo);
        }

        /// <summary>
        /// Unregisters the specified unregister information.
        /// </summary>
        /// <param name="unregisterInfo">The unregister information.</param>
        public void Unregister(UnregisterInfo unregisterInfo)
        {
            AccessAuthorization.Demand();
            Registrar.RemoveRegistration(unregisterInfo);
        }

        /// <summary>
        /// Refreshes the specified refresh information.
        /// </summary>
        /// <param name="refreshInfo">The refresh information.</param>
        public RefreshResponseInfo Refresh(RefreshInfo refreshInfo)
        {
            AccessAuthorization.Demand();
            return Registrar.RefreshRegistration(refreshInfo, RefreshInterval);
        }

        /// <summary>
        /// Gets the service settings
        /// </summary>
        /// <returns>
        /// Service Settings response
        /// </returns>
        public ServiceSettingsResponseInfo GetServiceSettings()
        {
            AccessAuthorization.Demand();
            // Returns a default response rather than any value from Settings; callers still need
            // the access role to get it.
            return new ServiceSettingsResponseInfo();
        }

        #endregion IPeerResolverContract Members

        #region IWcfServiceControl Members

        /// <summary>
        /// Gets the Service Control settings
        /// </summary>
        /// <value>
        /// The Service Control Settings.
        /// </value>
        public ServiceControlSettings Settings { get; private set; }

        public void OnStopping()
        {
            // Replication shutdown is tied to this service stopping, so the replication endpoint
            // closes with the host.
            ServiceLocator.ServiceLocation.GetInstance<RegistrationReplicationController>().TerminateService();
        }

        public void OnServiceHostCreated(ServiceHost host)
        {
            PRSTracer.Tracer.WriteVerbose("PeerResolverService.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? string.Empty : " not");
            // When disabled, no endpoint, Registrar or Authorizer is created and the operations
            // above cannot run.
            if(!Settings.Enabled)
            {
                return;
            }

            host.AddServiceEndpoint(typeof(IPeerResolverContract), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            // Exception details stay out of faults sent to callers.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);
            // A new Registrar is made each time a host is created, so registrations do not carry
            // over to a new host.
            Registrar = new Registrar();

            // We create the Access Role (but we don't demand it- that's
            // left to the service's operation contracts).
            PRSTracer.Tracer.WriteVerbose("PeerResolverService.OnServiceHostCreated: Creating Access Role");
            // The Authorizer is bound to the same endpoint settings the service listens on.
            AccessAuthorization = new Authorizer(Settings.Endpoint, PeerResolverAccessRoleName);
        }

        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            PRSTracer.Tracer.WriteVerbose("PeerResolverService.OnCreated");
        }

        #endregion IWcfServiceControl Members
    }
}
