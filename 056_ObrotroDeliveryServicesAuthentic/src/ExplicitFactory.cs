/*
 * Keeps the settings and builds a new ExplicitBL on each CreateInstance call, with the
 * authenticator resolved from the service locator by name.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;

using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    ///     Handles Authentication logic
    /// </summary>
    public class ExplicitFactory
    {
        #region Constructors

        public ExplicitFactory(ExplicitSettings explicitSettings, AuthenticationSettings authenticationSettings)
        {
            if (explicitSettings == null)
            {
                throw new ArgumentNullException("explicitSettings");
            }

            // A null authenticationSettings falls back to the parser's defaults while
            // explicitSettings is required, so instances built here always pass ExplicitBL's
            // constructor checks.
            AuthenticationSettings = authenticationSettings ?? AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings;
            Settings = explicitSettings;
        }

        #endregion

        #region Properties

        public ExplicitSettings Settings { get; private set; }

        public AuthenticationSettings AuthenticationSettings { get; private set; }

        #endregion

        #region Methods

        public IExplicit CreateInstance()
        {
            // Each call gives a fresh instance with no expired-password state. The authenticator
            // is looked up by Settings.AuthenticatorName and is not null-checked here.
            return new ExplicitBL(Settings, AuthenticationSettings, ServiceLocation.GetInstance<IExplicitAuthenticator>(Settings.AuthenticatorName));
        }

        #endregion
    }
}
