using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes;
using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Native;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers
{
    /// <summary>
    ///     Represents a saml 1.1 request token response factory
    /// </summary>
    public class RequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>
    {
        #region Constants

        /// <summary>
        ///     The default identity token authentication
        /// </summary>
        public const string AuthenticationMethodName = "Obrotro AG Basic";

        #endregion Constants

        #region Instance Fields

        /// <summary>
        ///     Represents the addtional claims
        /// </summary>
        private readonly IEnumerable<Claim> AdditionalClaims;

        /// <summary>
        ///     Represents the credential update info to add to the response
        /// </summary>
        private readonly CredentialUpdateInfo CredentialUpdateInfo;

        /// <summary>
        ///     Represents the user identity token
        /// </summary>
        private readonly UserInfo UserInfo;

        #endregion Instance Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the RequestTokenResponseFactory
        /// </summary>
        /// <param name="tokenService">the token service</param>
        /// <param name="requestToken">the request token</param>
        /// <param name="userToken">the user identity token</param>
        /// <param name="additionalClaims">additional claims for the RST</param>
        /// <param name="updateInfo">credentials update information</param>
        public RequestTokenResponseFactory(ITokenService tokenService, RequestToken requestToken, UserInfo userToken, IEnumerable<Claim> additionalClaims, CredentialUpdateInfo updateInfo)
            : base(tokenService, requestToken)
        {
            if (userToken == null)
            {
                throw new ArgumentNullException("userToken");
            }

            if (updateInfo == null)
            {
                throw new ArgumentNullException("updateInfo");
            }

            this.UserInfo = userToken;
            this.AdditionalClaims = additionalClaims;
            this.CredentialUpdateInfo = updateInfo;

            // Sets up the token to have a compatible lifetime with the relying party
            if (string.IsNullOrEmpty(this.RequestToken.RequestedLifetime) && tokenService.RelyingParties != null && tokenService.RelyingParties.ContainsKey(this.RequestToken.ServiceId))
            {
                this.RequestToken.RequestedLifetime = tokenService.RelyingParties[this.RequestToken.ServiceId].DefaultTokenLifetime.ToString();
            }
        }

        #endregion Constructors

        #region Overrides of RequestTokenResponseFactory

        /// <summary>
        ///     Gets the type of the authentication
        /// </summary>
        public override string AuthenticationTypeId
        {
            get
            {
                return AuthenticationMethodName;
            }
        }

        /// <summary>
        ///     Gets the type of the authentication
        /// </summary>
        protected override string UserIdentity
        {
            get
            {
                return this.UserInfo.UserIdentity;
            }
        }

        /// <summary>
        ///     overrides the get claims method to add additional logic for the password claim
        /// </summary>
        /// <returns>the claims to be submitted</returns>
        protected override IEnumerable<Claim> GetClaims()
        {
            var additionalClaims = new List<Claim>();

            // The password claim is added first because it rewrites RequestedLifetime, which the
            // base factory reads afterwards.
            if (this.UserInfo.Password != null)
            {
                additionalClaims.Add(this.GetPasswordClaim());
            }

            // The SID claim needs both the SID and the group list; with either missing it is
            // skipped.
            if (this.UserInfo.UserSecurityIdentifier != null && this.UserInfo.Groups != null)
            {
                TraceHelper.Tracer.WriteVerbose("[RequestTokenResponseFactory.GetClaims] Add SID claim");
                additionalClaims.Add(this.GetSidClaim());
            }
            
            Claim directoryClaim = this.GetDirectoryClaim();
            if (directoryClaim != null)
            {
                TraceHelper.Tracer.WriteVerbose("[RequestTokenResponseFactory.GetClaims] Add directory claim");
                additionalClaims.Add(directoryClaim);
            }

            if (this.AdditionalClaims != null)
            {
                TraceHelper.Tracer.WriteVerbose("[RequestTokenResponseFactory.GetClaims] Add Additional claims claim");
                additionalClaims.AddRange(this.AdditionalClaims);
            }

            return additionalClaims;
        }

        /// <summary>
        ///     Gets the SID claim based on the user identity.
        /// </summary>
        /// <returns>The SID claim containing the UPN and SID</returns>
        private Claim GetSidClaim()
        {
            string issuer = this.TokenService.Id;
            return SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, issuer, issuer, this.UserInfo.UserSecurityIdentifier, new List<string>(this.UserInfo.Groups).ToArray());
        }

        /// <summary>
        ///     Gets the password claim based on the user identity.
        /// </summary>
        /// <returns>The password claim</returns>
        private Claim GetPasswordClaim()
        {
            // TimeSpan.Parse throws if RequestedLifetime is empty or not a time span, so a
            // password claim requires a lifetime to have been set.
            TimeSpan duration = TimeSpan.Parse(this.RequestToken.RequestedLifetime);
            string issuer = this.TokenService.Id;
            Claim passwordClaim = HasPasswordClaim.CreateHasPasswordClaim(null, issuer, issuer, this.UserInfo.Password, duration);
                        
            //
            // Reliant parties that request tokens with a lifetime less than the configured password cache value will cause the 
            // password token to propagate until the specified lifetime is reached.  If that occurs we want to ensure that the 
            // password is re-entered.
            //
            DateTime passwordExpires = DateTime.Parse(passwordClaim.Properties[HasPasswordClaim.ExpiryProperty]).ToUniversalTime();
            // The token lifetime is cut to the time left until the password expires; for example
            // an expiry 5 minutes away gives "00:05:00", so the token cannot outlive the cached
            // password.
            string expiresIn = (passwordExpires - SystemTime.Now).ToString();

            this.RequestToken.RequestedLifetime = expiresIn;

            // Ensure that there is a password claim
            return passwordClaim;
        }

        /// <summary>
        ///     Gets the directory claim base on the user identity.
        /// </summary>
        private Claim GetDirectoryClaim()
        {
            var factory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
            if (factory == null)
            {
                return null;
            }

            string issuer = this.TokenService.Id;
            
            return factory.CreateDirectoryClaim(this.UserInfo.UserIdentity, issuer, issuer);
        }

        /// <summary>
        ///     Adds the extensions to the tokenResponse
        /// </summary>
        /// <param name="tokenResponse">the response</param>
        protected override void AddExtensions(RequestTokenResponseWithCredentialUpdate tokenResponse)
        {
            var credentialUpdateList = new List<CredentialUpdateInfo>();

            this.CredentialUpdateInfo.Name = this.UserInfo.IsDomainUserName ? this.UserInfo.Domain : this.UserInfo.IsUserPrincipalName ? this.UserInfo.UpnSuffix : string.Empty;
            // Id must not be null here, as Length is read; an empty Id falls back to the
            // authentication method name.
            if (this.CredentialUpdateInfo.Id.Length == 0)
            {
                this.CredentialUpdateInfo.Id = this.AuthenticationTypeId;
            }

            credentialUpdateList.Add(this.CredentialUpdateInfo);
            tokenResponse.CredentialUpdateList = credentialUpdateList;
        }
        #endregion Overrides of RequestTokenResponseFactory
    }
}
