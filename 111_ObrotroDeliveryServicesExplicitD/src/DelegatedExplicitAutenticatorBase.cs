/*
 * Exposes a pluggable explicit authenticator as a WCF service that authenticates users and changes
 * passwords for callers. Each operation first runs Authorize, then checks its arguments, then
 * calls the wrapped authenticator inside a performance counter scope and logs the outcome at the
 * configured level. The constructor picks the named service control settings and builds the
 * authenticator, giving it the shared tracer. AccessRole, which Authorize demands, is assigned
 * only in OnServiceHostCreated and only when the settings are enabled. That method also adds the
 * endpoint, disables exception details in faults and applies throttling.
 */
namespace Obrotro.DeliveryServices.Explicit.Delegated.Server
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
    using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// TExplicitAuthenticator must be a class with a parameterless constructor that also exposes a
    /// tracer, so the constructor can create it directly and attach the shared tracer.
    /// </summary>
    public class DelegatedExplicitAutenticatorBase<TExplicitAuthenticator> : IWcfServiceControl,
                                                                             IDelegatedExplicitAuthenticator
        where TExplicitAuthenticator : class, IExplicitAuthenticator, IAuthenticationTracerHolder, new()
    {
        /// <summary>
        /// An empty settingsName is rejected the same way as a null one, with
        /// ArgumentNullException.
        /// </summary>
        public DelegatedExplicitAutenticatorBase(
            AuthenticationSettings authenticationSettings, 
            IEnumerable<ServiceControlSettings> serviceControlsSettings, 
            string settingsName)
        {
            if (string.IsNullOrEmpty(settingsName))
            {
                throw new ArgumentNullException("settingsName");
            }

            // string.Equals here is an ordinal, case-sensitive match, and with duplicate names the
            // first entry wins; no match throws ArgumentOutOfRangeException.
            ServiceControlSettings serviceControlSettings = serviceControlsSettings.FirstOrDefault(
                s => s.Name.Equals(settingsName));

            if (serviceControlSettings == null)
            {
                throw new ArgumentOutOfRangeException("serviceControlsSettings");
            }

            Settings = serviceControlSettings;

            var auth = new TExplicitAuthenticator();

            // The authenticator writes through the same static tracer as this class, so its output
            // and these verbose messages interleave in one trace.
            auth.AuthenticationTracer = ExplicitTracer.Tracer;

            Authenticator = auth;

            // With a null authenticationSettings, logging falls back to Off, so neither
            // operation's switch writes to ExplicitLogger.
            AuthenticationSettings = authenticationSettings ?? new AuthenticationSettings
                {
                   LoggingLevel = AuthenticationSettings.LogLevel.Off
                };
        }

        /// <summary>
        /// Built against the endpoint with the role name "allowAuthentication", and left unset
        /// while the settings are disabled.
        /// </summary>
        protected Authorizer AccessRole { get; set; }

        protected TExplicitAuthenticator Authenticator { get; set; }

        protected AuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// Both operations call this before validating their arguments, so authorization is settled
        /// before any null argument is reported.
        /// </summary>
        protected virtual void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(this.AccessRole);

            this.AccessRole.Demand();
        }

        /// <summary>
        /// Any exception thrown by the authenticator, the tracing or the logging inside the try is
        /// logged and turned into an InternalFailure result that carries the caller's userInfo.
        /// Exceptions from Authorize and the null check sit outside the try and reach the caller.
        /// </summary>
        public virtual AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            this.Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // The using block encloses the try and catch, so the counter covers failed calls as
            // well as successful ones.
            using (var authenticateCounter = new DelegatedExplicitAuthenticateCounter())
            {
                try
                {
                    AuthenticationResult result;

                    ExplicitTracer.Tracer.WriteVerbose("Authentication Attempt for user: {0}", userInfo.Username);

                    result = Authenticator.Authenticate(userInfo, obtainExpiryInformation);

                    ExplicitTracer.Tracer.WriteVerbose("Authentication Result was: {0}", result.AuthenticationStatus);

                    // Expiry details are read only when verbose tracing is on, expiry data was
                    // requested, and both PasswordInfo and its warning are present.
                    if (ExplicitTracer.Tracer.TraceVerbose && obtainExpiryInformation && result.PasswordInfo != null
                        && result.PasswordInfo.PasswordExpiryWarning != null)
                    {
                        ExplicitTracer.Tracer.WriteVerbose(
                            "Expiry Information obtained was: Warning Required, Days until password Expires [{0}] Password Expiry Time [{1}]", 
                            result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry, 
                            result.PasswordInfo.PasswordExpiryWarning.ExpiryTime);
                    }

                    // Failures logs only results where IsSuccess is false, All logs every result,
                    // and any other level, such as Off, logs nothing.
                    switch (this.AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.AuthenticationAttempt(userInfo, obtainExpiryInformation, result);
                            }

                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.AuthenticationAttempt(userInfo, obtainExpiryInformation, result);
                            break;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    ExplicitLogger.AuthenticationThrewException(userInfo, ex);

                    return new AuthenticationResult
                        {
                            AuthenticationStatus = AuthenticationStatus.InternalFailure, 
                            UserInfo = userInfo
                        };
                }
            }
        }

        /// <summary>
        /// All three arguments must be non-null, but empty passwords pass these checks and go to
        /// the authenticator. Exceptions inside the try come back as an InternalError result
        /// instead of propagating.
        /// </summary>
        public virtual ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            this.Authorize();

            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }
            
            if (oldPassword == null)
            {
                throw new ArgumentNullException("oldPassword");
            }

            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }

            using (var explicitChangePasswordCounter = new ChangePasswordCounter())
            {
                try
                {
                    ChangePasswordResult result;

                    ExplicitTracer.Tracer.WriteVerbose("Change Password Attempt for user: {0}", userInfo.Username);

                    result = Authenticator.ChangePassword(userInfo, oldPassword, newPassword);

                    ExplicitTracer.Tracer.WriteVerbose(
                        "Change Password Result was: {0}", 
                        result.ChangePasswordStatus);

                    // The same level rules as in Authenticate apply, with ChangePasswordAttempt as
                    // the log call.
                    switch (this.AuthenticationSettings.LoggingLevel)
                    {
                        case AuthenticationSettings.LogLevel.Failures:
                            if (!result.IsSuccess())
                            {
                                ExplicitLogger.ChangePasswordAttempt(userInfo, result);
                            }

                            break;
                        case AuthenticationSettings.LogLevel.All:
                            ExplicitLogger.ChangePasswordAttempt(userInfo, result);

                            break;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    ExplicitLogger.ChangePasswordThrewException(userInfo, ex);

                    return new ChangePasswordResult
                        {
                            ChangePasswordStatus = ChangePasswordStatus.InternalError, 
                            UserInfo = userInfo
                        };
                }
            }
        }

        #region Implementation of IWcfServiceControl

        /// <summary>
        /// Set by the constructor from the matched entry; OnCreated may replace it later.
        /// </summary>
        public ServiceControlSettings Settings { get; protected set; }

        /// <summary>
        /// A null argument keeps the settings chosen in the constructor.
        /// </summary>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            ExplicitTracer.Tracer.WriteVerbose(
                "DelegatedExplicitAuthenticatorBase.OnCreated");

            if (serviceControlSettings == null)
            {
                return;
            }

            this.Settings = serviceControlSettings;
        }

        public virtual void OnStopping()
        {
            ExplicitTracer.Tracer.WriteVerbose(
                "DelegatedExplicitAuthenticatorBase.OnStopping");
        }

        /// <summary>
        /// The endpoint is added whether or not the settings are enabled; Enabled decides only
        /// whether AccessRole is created. Settings.Endpoint is dereferenced here, so it must be
        /// configured.
        /// </summary>
        [Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            ExplicitTracer.Tracer.WriteVerbose(
            "DelegatedExplicitAuthenticatorBase.OnServiceHostCreated: WCF service is{0} enabled", 
            this.Settings.Enabled ? string.Empty : " not"); 

            host.AddServiceEndpoint(typeof(IDelegatedExplicitAuthenticator), this.Settings.Endpoint.GetBinding(), this.Settings.Endpoint.Uri);

            host.IncludeExceptionDetailInFaults(false);

            host.ApplyThrottling(this.Settings.Endpoint.ThrottlingSettings);

            if (this.Settings.Enabled)
            {
                ExplicitTracer.Tracer.WriteVerbose(
                    "DelegatedExplicitAuthenticatorBase.OnServiceHostCreated: Creating Access Role");

                AccessRole = new Authorizer(
                    this.Settings.Endpoint, 
                    "allowAuthentication");
            }
        }
        #endregion
    }
}
