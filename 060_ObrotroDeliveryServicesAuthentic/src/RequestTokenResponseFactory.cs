/*
 * Builds the token response that ends a successful forms sign-in: the generic base factory drives
 * creation, and this subclass supplies the authentication type, the user identity, the claims and
 * the credential update extension. The claims are a password claim, then a security identifier
 * claim when the user has a SID and groups, then a directory claim when a claim factory is
 * registered. Building the password claim writes a new lifetime back into the request token, so
 * the token's lifetime follows the password claim's expiry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Extensions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon
{
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "TokenService", Justification = "Token base type manages TokenService.")]
    public class RequestTokenResponseFactory : RequestTokenResponseFactory<RequestTokenResponseWithCredentialUpdate>
    {
        #region Data Members
        /// <summary>
        /// Serves as AuthenticationTypeId and as the default Id of the credential update info.
        /// </summary>
        public const string AuthenticationMethodName = "Obrotro Common Forms 1.0";

        readonly UserInfo UserInfo;
        readonly CredentialUpdateInfo CredentialUpdateInfo;
        #endregion

        #region Constructors

        /// <summary>
        /// Both the user info and the update info are required and throw ArgumentNullException when
        /// null; the token service and request token go to the base factory.
        /// </summary>
        public RequestTokenResponseFactory(ITokenService tokenService, RequestToken requestToken, UserInfo userToken, CredentialUpdateInfo updateInfo)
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

            this.CredentialUpdateInfo = updateInfo;
            this.UserInfo = userToken;
        }
        #endregion

        #region Public Properties

        [System.ComponentModel.Localizable(false)]
        public override string AuthenticationTypeId
        {
            get { return AuthenticationMethodName; }
        }

        protected override string UserIdentity
        {
            get { return this.UserInfo.UserIdentity; }
        }
        #endregion

        protected override IEnumerable<Claim> GetClaims()
        {
            // The password claim is always the first claim; the others are added only when their
            // data is available.
            var claims = new List<Claim>
                                {
                                    this.GetPasswordClaim()
                                };

            // For example, an empty SID or a group list with zero entries leaves the SID claim
            // out.
            if (!string.IsNullOrEmpty(this.UserInfo.UserSecurityIdentifier) && this.UserInfo.Groups != null && this.UserInfo.Groups.Count > 0)
            {
                claims.Add(GetSidClaim(this.TokenService.Id, this.UserInfo));
            }

            var directoryClaim = this.GetDirectoryClaim();

            if (directoryClaim != null)
            {
                claims.Add(directoryClaim);
            }

            return claims;
        }

        static Claim GetSidClaim(String issuer, UserInfo userInfo)
        {
            // The token service Id fills both issuer arguments, and the groups are copied into an
            // array.
            return SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, issuer, issuer, userInfo.UserSecurityIdentifier, new List<String>(userInfo.Groups).ToArray());
        }

        private Claim GetPasswordClaim()
        {
            // BCause password claim lifetime should not exceed the requested lifetime, handle it differently than other claims.
            var requestedLifetime = TimeSpan.Parse(this.RequestToken.RequestedLifetime);
            var issuer = this.TokenService.Id;
            var passwordClaim = HasPasswordClaim.CreateHasPasswordClaim(null, issuer, issuer, this.UserInfo.Password, requestedLifetime);

            // Extract actual lifetime and update requested lifetime.
            var expiryUtc = DateTime.Parse(passwordClaim.Properties[HasPasswordClaim.ExpiryProperty]).ToUniversalTime();
            var actualLifetime = (expiryUtc - DateTime.UtcNow).ToString();
            this.RequestToken.RequestedLifetime = actualLifetime;

            return passwordClaim;
        }

        private Claim GetDirectoryClaim()
        {
            // When no IDirectoryClaimFactory is registered the result is null and GetClaims leaves
            // the directory claim out.
            var directoryClaimFactory = ServiceLocation.GetInstanceOrDefault<IDirectoryClaimFactory>();
            if (directoryClaimFactory == null)
            {
                return null;
            }

            var issuer = base.TokenService.Id;

            return directoryClaimFactory.CreateDirectoryClaim(this.UserInfo.UserIdentity, issuer, issuer);
        }

        protected override void AddExtensions(
                RequestTokenResponseWithCredentialUpdate tokenResponse)
        {
            var updateList = new List<CredentialUpdateInfo>();

            // The name is the domain for domain-style user names, the UPN suffix for principal
            // names, and an empty string otherwise.
            this.CredentialUpdateInfo.Name = this.UserInfo.IsDomainUserName ? this.UserInfo.Domain
                    : this.UserInfo.IsUserPrincipalName ? this.UserInfo.UpnSuffix
                    : String.Empty;

            // An empty Id defaults to "Obrotro Common Forms 1.0".
            if (this.CredentialUpdateInfo.Id.Length == 0)
            {
                this.CredentialUpdateInfo.Id = this.AuthenticationTypeId;
            }

            updateList.Add(this.CredentialUpdateInfo);

            // The response always carries a list with exactly one update entry.
            tokenResponse.CredentialUpdateList = updateList;
        }
    }
}
