/*
 * Runs a single-instance WCF service that takes concurrent calls and lets other services request
 * directory claims through a shared DirectoryClaimFactory. The constructor picks this service's
 * control settings and builds the factory. The hosting engine then calls OnCreated, which may
 * replace those settings, and OnServiceHostCreated, which adds the endpoint, applies throttling
 * and creates the access role when the service is enabled. Each CreateDirectoryClaim call
 * authorizes the caller against that role, times the call with a counter, delegates to the
 * factory, and turns any factory exception into a logged null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    /// <summary>
    ///     Claim Factory that allows another service to pass in the directory configuration
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class DelegatedDirectoryClaimFactory : IDelegatedDirectoryClaimFactory, IWcfServiceControl
    {
        /// <summary>
        /// Assigned only in OnServiceHostCreated, and only when Settings.Enabled is true; Authorize
        /// demands it on every claim request.
        /// </summary>
        protected Authorizer AccessRole { get; set; }
        /// <summary>
        /// Built once in the constructor and shared by every concurrent call.
        /// </summary>
        protected DirectoryClaimFactory Factory { get; set; }
        /// <summary>
        /// Selects this service's entry from the service control settings by an exact,
        /// case-sensitive name match.
        /// </summary>
        public const string ServiceSettingsName = "directoryClaimFactory";

        /// <summary>
        ///     Initializes a new instance of the <see cref="T:DelegatedDirectoryClaimFactory" /> class.
        /// </summary>
        /// <param name="factorySettings">The factory settings.</param>
        public DelegatedDirectoryClaimFactory(DirectoryClaimFactorySettings factorySettings, IEnumerable<ServiceControlSettings> serviceControlsSettings)
        {
            // A null collection is rejected before the name search runs.
            if (serviceControlsSettings == null)
                throw new ArgumentNullException("serviceControlsSettings");

            var settings = serviceControlsSettings.FirstOrDefault(s => s.Name.Equals(ServiceSettingsName));

            // No entry named "directoryClaimFactory" means the service cannot be configured, so
            // construction fails.
            if (settings == null)
                throw new ArgumentOutOfRangeException("serviceControlsSettings");

            // This is only the initial value; OnCreated replaces it when the engine passes
            // non-null settings.
            Settings = settings;

            Factory = new DirectoryClaimFactory(factorySettings);
        }

        /// <summary>
        /// Runs before the try block in CreateDirectoryClaim, so an authorization failure reaches
        /// the caller instead of being logged and turned into null.
        /// </summary>
        protected virtual void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);

            AccessRole.Demand();

            // Checked after the role demand, so an unauthorized caller is rejected before this
            // state check is reached.
            if (Factory == null)
                throw new InvalidOperationException();
        }

        /// <summary>
        ///     Gets the service control settings
        /// </summary>
        public ServiceControlSettings Settings { get; protected set; }

        /// <summary>
        ///     In this method, you create the component or resource you want to control.
        ///     The engine will call this method after registering the component.
        /// </summary>
        /// <param name="serviceControlSettings">The service control settings.</param>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnCreated");

            // A null argument keeps the settings chosen in the constructor.
            if (serviceControlSettings == null)
                return;

            Settings = serviceControlSettings;
        }

        /// <summary>
        ///     In this method, you do resource Cleanup
        /// </summary>
        public virtual void OnStopping()
        {
            DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnStopping");
        }

        /// <summary>
        /// Configures the service host.
        /// </summary>
        /// <param name="host">The host.</param>
        [System.ComponentModel.Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            // The format argument is an empty string or " not", so the trace reads "is enabled" or
            // "is not enabled".
            DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnServiceHostCreated: " +
                                                     "WCF service is{0} enabled",
                                                     Settings.Enabled ? "" : " not");

            // The endpoint is added whether or not the service is enabled; Enabled only decides
            // whether the access role is created below.
            host.AddServiceEndpoint(typeof (IDelegatedDirectoryClaimFactory),
                                    Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);

            // Faults sent to clients carry no exception details.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // When Enabled is false, AccessRole keeps whatever value it had before, which is null
            // unless it was set earlier.
            if (Settings.Enabled)
            {
                DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnServiceHostCreated: Creating Access Role");

                AccessRole = new Authorizer(Settings.Endpoint,
                                            "allowFactoryAccess");
            }
        }

        /// <summary>
        ///     Creates the directory claim.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="issuer">The issuer.</param>
        /// <param name="original">The original.</param>
        /// <param name="requiredProperties">The required properties</param>
        /// <returns></returns>
        public Obrotro.DeliveryServices.Security.Claims.Xml.Claim CreateDirectoryClaim(string username, string issuer, string original,
                                          IEnumerable<string> requiredProperties)
        {
            // Authorization happens before the counter starts, so rejected calls are not timed.
            Authorize();

            // The counter's using block encloses both the successful return and the exception
            // path.
            using (var counter = new DelegatedDirectoryClaimCounter())
            {
                try
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose("Delegated Directory Claim Factory, attempting to create a claim...");

                    // The factory's claim type is wrapped in the Xml Claim type that the service
                    // contract returns.
                    return new Obrotro.DeliveryServices.Security.Claims.Xml.Claim(Factory.CreateDirectoryClaim(username, issuer, original, requiredProperties));
                }
                catch (Exception ex)
                {
                    // Every exception from the factory or from the wrapping is logged with the
                    // username, and the caller receives null.
                    DirectoryClaimLogger.FactoryThrewException(username, ex);

                    return null;
                }
            }
        }
    }
}
