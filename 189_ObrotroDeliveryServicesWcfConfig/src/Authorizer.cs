using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Performs authorization using a specific role on a <see cref="ServiceSecurityContext"/>.
    /// </summary>
    public class Authorizer
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Authorizer"/> class.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <exception cref="ArgumentNullException"><paramref name="endpoint"/> is null.</exception>
        public Authorizer(IEndpoint endpoint)
        {
            if (endpoint == null)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "No endpoint was specified for the Authorizer constructor.");
                throw new ArgumentNullException("endpoint");
            }

            // No null checks are made on AuthenticationSettings or AuthorizationManager; either
            // being null throws NullReferenceException. With mode none or no roles,
            // AuthorizationManager stays null and Demand does nothing.
            if (endpoint.AuthenticationSettings.Mode != AuthenticationMode.none &&
                endpoint.AuthorizationManager.Roles.Count > 0)
            {
                // Only the first configured role is used; any further roles are ignored by this
                // constructor.
                ValidateRoleDefinition(endpoint.AuthenticationSettings.Mode, endpoint.AuthorizationManager.Roles[0]);
                Role = endpoint.AuthorizationManager.Roles[0].Name;
                AuthorizationManager = endpoint.AuthorizationManager;
                WcfConfigurationTracer.Tracer.WriteVerbose("Using role: {0} to authorize endpoint: {1}", Role, endpoint.Uri);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Authorizer"/> class.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="role">The role.</param>
        /// <exception cref="ArgumentNullException"><paramref name="endpoint"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="role"/> is null.</exception>
        /// <exception cref="ConfigurationErrorsException"> 
        /// <see cref="endpoint"/> allows security mode of none <br /> OR the <paramref name="role"/>
        /// has not been found in the authentication settings <br /> OR <paramref name="role"/> is not valid
        /// for use with the authentication mode of the given endpoint.
        /// </exception>
        public Authorizer(IEndpoint endpoint, string role)
        {
            if (endpoint == null)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "No endpoint was specified for the Authorizer constructor.");
                throw new ArgumentNullException("endpoint");
            }

            // An empty role is rejected as well as null, both reported as ArgumentNullException.
            if (string.IsNullOrEmpty(role))
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "No role was specified for the Authorizer constructor.");
                throw new ArgumentNullException("role");
            }

            // Demanding a role on an unauthenticated endpoint is a configuration error, unlike the
            // single-argument constructor, which silently skips authorization.
            if (endpoint.AuthenticationSettings.Mode == AuthenticationMode.none)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "The endpoint has security=none, which is not allowed when a role ({0}) has been demanded", 
                    role);
                throw new ConfigurationErrorsException(
                    string.Format(Resources.SecurityNoneNotAllowedFormat, role));
            }

            if (endpoint.AuthorizationManager.Roles.Count == 0)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "The  role: {0} was not found in the authorization settings", role);
                throw new ConfigurationErrorsException(string.Format(Resources.RoleNotFoundFormat, role));
            }

            // Matching is an ordinal, case-sensitive comparison of role names; the first match
            // wins if names repeat.
            var roleDefinition = endpoint.AuthorizationManager.Roles.FirstOrDefault(
                r => string.Compare(role, r.Name) == 0);
            
            if (roleDefinition == null)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "The  role: {0} was not found in the authorization settings", role);
                throw new ConfigurationErrorsException(
                    string.Format(Resources.RoleNotFoundFormat, role));
            }

            ValidateRoleDefinition(endpoint.AuthenticationSettings.Mode, roleDefinition);
            Role = role;
            AuthorizationManager = endpoint.AuthorizationManager;
        }

        #endregion

        #region Members

        /// <summary>
        /// Gets the role against which authorization should be performed.
        /// </summary>
        public string Role { get; private set; }

        /// <summary>
        /// Gets the authorization manager.
        /// </summary>
        public IAuthorizationManager AuthorizationManager { get; private set; }

        /// <summary>
        /// Performs demand.
        /// </summary>
        public void Demand()
        {
            // A null manager means authorization was skipped at construction, so every caller is
            // allowed.
            if (AuthorizationManager != null)
            {
                // Requires the operation's service security context (what ServiceSecurityContext.Current
                // returns on .NET, and the one Mono fills); outside a WCF operation this throws.
                WcfConfigurationTracer.Tracer.WriteVerbose(
                    "Authorizer::Demand: Demand role {0} of {1}", 
                    Role, 
                    OperationContext.Current.ServiceSecurityContext.PrimaryIdentity.Name);
                AuthorizationManager.DemandRole(Role, OperationContext.Current.ServiceSecurityContext.AuthorizationContext.ClaimSets);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Asserts that <paramref name="roleDefinition"/> is valid for use with the
        /// <paramref name="authenticationMode"/>.
        /// </summary>
        /// <param name="authenticationMode">The authentication mode.</param>
        /// <param name="roleDefinition">The role definition.</param>
        /// <exception cref="ConfigurationErrorsException">
        /// The authentication mode is <see cref="AuthenticationMode.windows"/> while the specified role
        /// has not <see cref="IRoleDefinition.WindowsGroupSid"/> associated with it <br /> OR the
        /// authentication mode is <see cref="AuthenticationMode.certificate"/> while the specified role
        /// has no thumbprints (<see cref="IRoleDefinition.CertificateThumbprints"/>) associated with it.
        /// </exception>
        private static void ValidateRoleDefinition(AuthenticationMode authenticationMode, IRoleDefinition roleDefinition)
        {
            // Unreachable from either constructor, which never validate with mode none, but kept
            // so the method holds for any caller.
            if (authenticationMode == AuthenticationMode.none)
            {
                return;
            }

            if (authenticationMode == AuthenticationMode.windows)
            {
                if (string.IsNullOrEmpty(roleDefinition.WindowsGroupSid))
                {
                    WcfConfigurationTracer.Tracer.WriteError(
                        "The  role: {0} does not have a Windows Group associated with it and so cannot be used with windows authentication",
                        roleDefinition.Name);

                    throw new ConfigurationErrorsException(
                        string.Format(Resources.CannotAuthorizeWindowsWithoutGroupFormat, roleDefinition.Name));
                }

                return;
            }

            // Any mode other than none and windows is treated as certificate mode here.
            if (roleDefinition.CertificateThumbprints.Count == 0)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "The  role: {0} does not have any thumbprints associated it and so cannot be used with certificate authentication",
                    roleDefinition.Name);

                throw new ConfigurationErrorsException(
                    string.Format(Resources.CannotAuthorizeCertificateWithoutThumbprintsFormat, 
                    roleDefinition.Name));
            }
        }

        #endregion
    }
}
