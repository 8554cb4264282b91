/*
 * Authenticates a request's username, domain and password. On each call it builds explicit and
 * authentication settings from the PNA configuration, then passes them to a new ExplicitBL. That
 * ExplicitBL uses the IExplicitAuthenticator the service locator returns at that moment. Between
 * calls the class keeps only the configuration it was constructed with.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    /// <summary>
    /// Authenticates the explicit credentials of a PNA request through the explicit core
    /// (ExplicitBL) and the explicit authenticator that the site registers.
    /// </summary>
    public class Authenticator
    {
        private readonly PnaExplicitConfiguration configuration;

        public Authenticator(PnaExplicitConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public AuthenticationResult Authenticate(UserInfo userInfo)
        {
            // Only ExpiredOnly carries over; any other configured value becomes Never.
            // RequireAccountSIDs is passed straight through, and the domain list starts empty.
            var explicitSettings = new ExplicitSettings
                {
                    AllowUserPasswordChange = this.configuration.AllowUserPasswordChange == ChangePasswordAllowedValue.ExpiredOnly
                                                  ? AllowPasswordChangeValue.ExpiredOnly
                                                  : AllowPasswordChangeValue.Never,
                    RequireAccountSIDs = this.configuration.RequireAccountSIDs,
                    Domains = new List<string>()
                };
            // The logging level always comes from the parser's default settings; only
            // HideAccountErrors comes from the PNA configuration.
            var authenticationSettings = new AuthenticationSettings
                {
                    LoggingLevel = AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings.LoggingLevel,
                    HideAccountErrors = this.configuration.HideAccountErrors
                };

            // The authenticator is resolved from the service locator on every call, so it is not
            // fixed when the Authenticator is constructed.
            var explicitLogic = new ExplicitBL(explicitSettings, authenticationSettings, ServiceLocation.GetInstance<IExplicitAuthenticator>());
            return explicitLogic.Authenticate(userInfo.Username, userInfo.Domain, userInfo.Password);
        }
    }
}
