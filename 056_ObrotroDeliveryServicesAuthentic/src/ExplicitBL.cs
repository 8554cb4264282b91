/*
 * Wraps an IExplicitAuthenticator with policy checks from ExplicitSettings and
 * AuthenticationSettings, for both sign-in and password change. Authenticate parses the
 * credentials, applies the domain restriction and the empty-password rule, calls the
 * authenticator, and then reshapes its result: it maps expired passwords, decides on expiry
 * warnings, strips SIDs and can mask errors. Check exceptions of the caught types become status
 * results. When the processed status is PasswordExpiredAndUserCanChange, the user is kept in
 * ExpiredUserInfo, and ChangeExpiredPassword relies on that state, so it must follow such an
 * Authenticate call on the same instance. ChangePassword instead builds the user from a claims
 * principal and its stored password claim. Both change paths run local checks that can return an
 * early result before the authenticator is called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Exceptions;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Properties;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    ///     Holds Authentication logic
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
        Justification = "Validation is handled in the constructor.")]
    public class ExplicitBL : IExplicit
    {
        /// <summary>
        /// Assigned once in the constructor and not null-checked there, so a null authenticator
        /// only fails once Authenticate or a password change reaches it.
        /// </summary>
        protected readonly IExplicitAuthenticator Authenticator = null;

        /// <summary>
        ///     Creates the ExplicitBL
        /// </summary>
        /// <param name="explicitSettings"></param>
        /// <param name="authenticationSettings"></param>
        /// <param name="explicitAuthenticator">The explicit authenticator.</param>
        public ExplicitBL(ExplicitSettings explicitSettings, AuthenticationSettings authenticationSettings,
                          IExplicitAuthenticator explicitAuthenticator)
        {
            // Nearly every method dereferences both settings objects (Domains,
            // AllowUserPasswordChange, HideAccountErrors), so they are required here; the CA1062
            // suppression on the class depends on these checks.
            if (explicitSettings == null)
            {
                TraceHelper.Tracer.WriteError("ExplicitBase: explicitSettings is null!");
                throw new ArgumentNullException("explicitSettings");
            }

            if (authenticationSettings == null)
            {
                TraceHelper.Tracer.WriteError("ExplicitBase: authenticationSettings is null!");
                throw new ArgumentNullException("authenticationSettings");
            }

            Settings = explicitSettings;
            AuthenticationSettings = authenticationSettings;
            Authenticator = explicitAuthenticator;
        }

        #region Attributes
        /// <summary>
        /// Per-instance state linking Authenticate to ChangeExpiredPassword. It is set only for
        /// PasswordExpiredAndUserCanChange and cleared at the start of each Authenticate and after
        /// a successful expired-password change.
        /// </summary>
        protected UserInfo ExpiredUserInfo { get; set; }

        public ExplicitSettings Settings { get; private set; }

        public AuthenticationSettings AuthenticationSettings { get; private set; }

        /// <summary>
        ///     Gets the identity of the user whose password is expired.
        /// </summary>
        /// <value>The expired user identity.</value>
        public virtual string ExpiredUser
        {
            // Gives an empty string, not null, when no expired-password state is held.
            get
            {
                if (ExpiredUserInfo != null)
                {
                    return ExpiredUserInfo.UserIdentity;
                }

                return string.Empty;
            }
        }

        #endregion

        #region Methods
        public virtual void ClearState()
        {
            ExpiredUserInfo = null;
        }

        public virtual bool PasswordMeetsComplexity(string password)
        {
            // Length is the only rule: any non-empty password passes, and an empty one passes only
            // when AllowZeroLengthPassword is set.
            return password.Length > 0 || Settings.AllowZeroLengthPassword;
        }

        public virtual AuthenticationResult Authenticate(string userName, string domain, string password)
        {
            UserInfo UserInfo = null;

            try
            {
                // Cleared first so that a failed attempt cannot leave an earlier user's expired
                // state usable by ChangeExpiredPassword.
                ClearState();

                // Exceptions of the types caught below, whether raised here or by the checks that
                // follow, are returned as status results. If this parse itself throws, UserInfo is
                // still null in the returned result.
                UserInfo = UserInfo.Parse(userName, domain, DefaultDomain, password, false);

                // Domain check runs before the complexity check, and either one throwing ends the
                // attempt before the authenticator is contacted.
                PerformDomainRestriction(UserInfo);
                PerformPasswordComplexityCheck(UserInfo);

                // Every warning setting except DoNotWarnOfExpiredPassword asks the authenticator
                // for expiry information.
                var allowExpiryWarning = Settings.ShowPasswordExpiryWarning !=
                                         PasswordExpiryWarningValue.DoNotWarnOfExpiredPassword;

                var authResult = ProcessAuthenticationResult(Authenticator.Authenticate(UserInfo, allowExpiryWarning));

                // Only this status stores state. Plain PasswordExpired (when changes are set to
                // Never) does not, so a later ChangeExpiredPassword throws
                // InvalidOperationException.
                if (authResult.AuthenticationStatus == AuthenticationStatus.PasswordExpiredAndUserCanChange)
                {
                    ExpiredUserInfo = authResult.UserInfo;
                }

                return authResult;
            }
            catch (BlankUsernameException)
            {
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.BlankUserName,
                           UserInfo = UserInfo
                       };
            }
            catch (InvalidDomainException)
            {
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.InvalidDomain,
                           UserInfo = UserInfo
                       };
            }
            catch (MissingDomainException)
            {
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.MissingDomain,
                           UserInfo = UserInfo
                       };
            }
            catch (InvalidCredentialsFormatException)
            {
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.CredentialsFormatError,
                           UserInfo = UserInfo
                       };
            }
            catch (PasswordComplexityException)
            {
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.ComplexityError,
                           UserInfo = UserInfo
                       };
            }
            catch (ExplicitAuthenticationException)
            {
                // Exception types not listed in these catch clauses propagate to the caller
                // unchanged.
                return new AuthenticationResult
                       {
                           AuthenticationStatus = AuthenticationStatus.Failure,
                           UserInfo = UserInfo
                       };
            }
        }

        /// <summary>
        ///     Effectively restricts users to the specific Domains.
        ///     If settings.domains is populated, and the userinfo contains a domain of a domain we are not authenticating against
        ///     based on user upn suffix, it is not allowed.
        ///     If settings.domains is not populated, either all domains are available of the settings has been configured
        ///     explicitly not to allow any domains over the default.
        /// </summary>
        /// <param name="UserInfo"></param>
        public void PerformDomainRestriction(UserInfo UserInfo)
        {
            // An empty Domains list means no restriction at all.
            if (Settings.Domains.Count == 0)
                return;

            string testSuffix = UserInfo.IsDomainUserName
                                    ? UserInfo.Domain
                                    : (UserInfo.IsUserPrincipalName ? UserInfo.UpnSuffix : null);

            if (string.IsNullOrEmpty(testSuffix))
            {
                return;
            }

            // FirstOrDefault yields null when nothing matches; IsNullOrEmpty also treats a
            // matching empty configured entry as no match.
            if (string.IsNullOrEmpty(Settings.Domains.FirstOrDefault(DomainMatches(testSuffix))))
            {
                throw new InvalidDomainException(string.Format(Resources.FailedDomainRestrictionFormat, UserInfo.Domain));
            }
        }

        private static Func<string, bool> DomainMatches(string test)
        {
            // The comparison is ordinal and case-insensitive, so "Corp" and "CORP" are equal.
            return d => string.Compare(d, test, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        ///     Change a user's password which has passed its expiry date.
        /// </summary>
        /// <param name="oldPassword">The old (current) password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns></returns>
        public virtual ChangePasswordResult ChangeExpiredPassword(string oldPassword, string newPassword)
        {
            // Needs ExpiredUserInfo from an earlier Authenticate on this instance. The exception
            // is thrown before the try, so it reaches the caller unwrapped.
            if (ExpiredUserInfo == null)
            {
                TraceHelper.Tracer.WriteError("ExplicitBL ChangeExpiredPassword: ExpiredAccessToken is null");
                throw new InvalidOperationException(ExplicitCoreMessages.InvalidAuthenticationState);
            }

            try
            {
                // A non-null early result from the local checks ends the call without contacting
                // the authenticator. The authenticator's result is passed through
                // SecurePasswordResult so that HideAccountErrors applies to it.
                var earlyResult = VerifyChangeExpiredPassword(ExpiredUserInfo, oldPassword, newPassword);
                var result = earlyResult ?? SecurePasswordResult(Authenticator.ChangePassword(ExpiredUserInfo, oldPassword,
                                                                                              newPassword));
                // State is cleared only on success, so after a mismatch or another refusal the
                // same expired user can try again.
                if (result.IsSuccess())
                {
                    ClearState();
                }

                return result;
            }
            catch (ExplicitAuthenticationException eax)
            {
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangeExpiredPassword failed : " + eax.Message);
                throw;
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangeExpiredPassword failed : " + ex.Message);
                throw new ExplicitAuthenticationException(ExplicitCoreMessages.ChangePasswordFailed, ex);
            }
        }

        /// <summary>
        ///     Changes the password.
        /// </summary>
        /// <param name="principal">The principal of the user.</param>
        /// <param name="oldPassword">The old (current) password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns></returns>
        public virtual ChangePasswordResult ChangePassword(IClaimsPrincipal principal, string oldPassword,
                                                           string newPassword)
        {
            // Checked outside the try, so a null principal surfaces as ArgumentNullException
            // rather than wrapped.
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            try
            {
                // The stored password comes from the principal's password claim. With no claim it
                // is null, so any non-null oldPassword fails with OldPasswordMismatched.
                var userInfo = new UserInfo {UserIdentity = principal.Name, Password = GetPassword(principal)};

                var earlyResult = VerifyElectiveChangePassword(userInfo, oldPassword, newPassword);
                return earlyResult ?? SecurePasswordResult(Authenticator.ChangePassword(userInfo, oldPassword, newPassword));
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangePassword failed: " + ex.Message);
                throw new ExplicitAuthenticationException(ExplicitCoreMessages.ChangePasswordFailed, ex);
            }
        }

        #region Private/Protected Helpers

        /// <summary>
        /// Passed to UserInfo.Parse as the domain to use for parsing.
        /// </summary>
        protected string DefaultDomain
        {
            get { return Settings.DefaultDomain; }
        }

        ///<summary>
        /// Secures a ChangePasswordStatus code by altering its value - if the value passed is not success
        ///<param name="untrimmed">A pre-secured ChangePasswordStatus value</param>
        ///<returns>A secured ChangePasswordStatus value</returns>
        ///</summary>
        protected ChangePasswordStatus SecureChangePasswordStatus(ChangePasswordStatus untrimmed)
        {
            // Example: with HideAccountErrors set, OldPasswordMismatched becomes NotAllowed.
            // Success is returned unchanged whatever the setting.
            if (untrimmed != ChangePasswordStatus.Success && AuthenticationSettings.HideAccountErrors)
            {
                return ChangePasswordStatus.NotAllowed;
            }
            return untrimmed;
        }

        ///<summary>
        /// Secures a ChangePasswordResult code by altering its value - if the value passed is not success
        ///<param name="realResult">A pre-secured ChangePasswordResult value</param>
        ///<returns>A secured ChangePasswordResult value</returns>
        ///</summary>
        protected ChangePasswordResult SecurePasswordResult(ChangePasswordResult realResult)
        {
            // Builds a new result object with the masked status and the same UserInfo reference.
            if (realResult == null)
            {
                throw new ArgumentNullException("realResult");
            }

            return new ChangePasswordResult
                   {
                       ChangePasswordStatus = SecureChangePasswordStatus(realResult.ChangePasswordStatus),
                       UserInfo = realResult.UserInfo
                   };
        }

        protected AuthenticationStatus SecureAuthenticationStatus(AuthenticationStatus realStatus)
        {
            // When hiding is on, any status becomes Failure. It is only called for non-success
            // statuses other than PasswordExpired.
            if (!AuthenticationSettings.HideAccountErrors)
            {
                return realStatus;
            }
            return AuthenticationStatus.Failure;
        }

        ///<summary>
        /// Verifies change password work
        ///<returns>A ChangePasswordResult if the check indicates we're done, otherwise null, indicating someone else will have to perform the work.</returns>
        ///</summary>
        protected ChangePasswordResult VerifyElectiveChangePassword(UserInfo userInfo, string oldPassword,
                                                                    string newPassword)
        {
            // An elective change needs Always. OnlyWhenPasswordExpired and Never both give an
            // unmasked NotAllowed.
            if (Settings.AllowUserPasswordChange != AllowPasswordChangeValue.Always)
            {
                TraceHelper.Tracer.WriteInformation("ChangePassword called but elective password change is not enabled.");
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = ChangePasswordStatus.NotAllowed,
                           UserInfo = userInfo
                       };
            }

            return VerifyChangePasswordRequest(userInfo, oldPassword, newPassword);
        }

        ///<summary>
        /// Verifies change password work
        ///<returns>A ChangePasswordResult if the check indicates we're done, otherwise null, indicating someone else will have to perform the work.</returns>
        ///</summary>
        protected ChangePasswordResult VerifyChangeExpiredPassword(UserInfo userInfo, string oldPassword,
                                                                   string newPassword)
        {
            // Never refuses outright. OnlyWhenPasswordExpired also needs userInfo.PasswordExpired,
            // and Always goes straight to the shared request checks.
            if (Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Never)
            {
                TraceHelper.Tracer.WriteInformation("ChangeExpiredPassword called but password change is not enabled.");
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = ChangePasswordStatus.NotAllowed,
                           UserInfo = userInfo
                       };
            }
            if (Settings.AllowUserPasswordChange == AllowPasswordChangeValue.OnlyWhenPasswordExpired &&
                !userInfo.PasswordExpired)
            {
                TraceHelper.Tracer.WriteInformation("ChangeExpiredPassword called but password is not expired.");
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = ChangePasswordStatus.NotAllowed,
                           UserInfo = userInfo
                       };
            }

            return VerifyChangePasswordRequest(userInfo, oldPassword, newPassword);
        }

        ///<summary>
        /// Verifies change password work
        ///<returns>A ChangePasswordResult if the check indicates we're done, otherwise null, indicating someone else will have to perform the work.</returns>
        ///</summary>
        private ChangePasswordResult VerifyChangePasswordRequest(UserInfo UserInfo, string oldPassword, string newPassword)
        {
            // The order matters. A null old password throws first, and an empty one is rejected
            // before any comparison. newPassword is only examined once the old password has
            // matched. Example: with AllowZeroLengthPassword off, an old password of "" gives
            // InvalidOldPasswords, or NotAllowed when errors are hidden.
            if (oldPassword == null)
            {
                throw new ArgumentNullException("oldPassword");
            }
            if (!Settings.AllowZeroLengthPassword && oldPassword == String.Empty)
            {
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.InvalidOldPasswords),
                           UserInfo = UserInfo
                       };
            }
            // Ordinal comparison, so the match must be exact and case-sensitive against the
            // password held in UserInfo.
            if (!oldPassword.Equals(UserInfo.Password, StringComparison.Ordinal))
            {
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.OldPasswordMismatched),
                           UserInfo = UserInfo
                       };
            }
            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }
            if (!Settings.AllowZeroLengthPassword && newPassword == String.Empty)
            {
                return new ChangePasswordResult
                       {
                           ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.InvalidNewPasswords),
                           UserInfo = UserInfo
                       };
            }

            // Null means every local check passed and the authenticator must do the change. No
            // check beyond emptiness is applied to the new password here.
            return null;
        }

        protected void PerformPasswordComplexityCheck(UserInfo UserInfo)
        {
            // A null password is always rejected and an empty one unless allowed. The exception is
            // caught in Authenticate and returned as ComplexityError.
            if (UserInfo.Password == null ||
                (UserInfo.Password.Length == 0 && !Settings.AllowZeroLengthPassword))
            {
                throw new PasswordComplexityException();
            }
        }

        public static string GetPassword(IClaimsPrincipal claimsPrincipal)
        {
            // Only the first claim of this type is read, and null is returned when there is none.
            // claimsPrincipal is not checked here; ChangePassword checks it before calling.
            Claim passwordClaim =
                Claim.FindClaims(claimsPrincipal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword").FirstOrDefault();
            if (passwordClaim != null)
            {
                return HasPasswordClaim.GetPassword(passwordClaim);
            }
            return null;
        }

        /// <summary>
        ///     Processes subtle differences between the raw successful authentication result and what this class would return.
        /// </summary>
        /// <param name="rawSuccessResult"></param>
        /// <returns></returns>
        private AuthenticationResult ProcessAuthenticationSuccessResult(AuthenticationResult rawSuccessResult)
        {
            // Decides between Success and PasswordExpiryWarning from the expiry info and the
            // warning settings.
            var shouldWarn = InAccountExpiryWarningPeriod(rawSuccessResult.PasswordInfo);
            var result = new AuthenticationResult
                         {
                             AuthenticationStatus =
                                 shouldWarn ? AuthenticationStatus.PasswordExpiryWarning : AuthenticationStatus.Success,
                             UserInfo = rawSuccessResult.UserInfo,
                             PasswordInfo = rawSuccessResult.PasswordInfo
                         };
            // The warning payload is removed unless the status is PasswordExpiryWarning. It is
            // removed from the PasswordInfo object shared with the raw result.
            if (!shouldWarn && result.PasswordInfo != null)
            {
                result.PasswordInfo.PasswordExpiryWarning = null;
            }
            // Should we track Sids in the userInfo object
            if (!Settings.RequireAccountSIDs)
            {
                // Without RequireAccountSIDs, groups and the user SID are removed from the
                // UserInfo object the raw result also holds.
                result.UserInfo.Groups = null;
                result.UserInfo.UserSecurityIdentifier = null;
            }
            return result;
        }

        protected AuthenticationResult ProcessAuthenticationResult(AuthenticationResult rawResult)
        {
            if (rawResult == null)
            {
                throw new ArgumentNullException("rawResult");
            }

            // This algorithm is very specific to Explicit.
            if (!rawResult.IsSuccess())
            {
                // PasswordExpired stays PasswordExpired when changes are Never; otherwise it
                // becomes PasswordExpiredAndUserCanChange, which makes Authenticate store the
                // user. Every other failure passes through SecureAuthenticationStatus, so it
                // becomes Failure when HideAccountErrors is set. The expired status is never
                // masked.
                return new AuthenticationResult
                       {
                           AuthenticationStatus = rawResult.AuthenticationStatus == AuthenticationStatus.PasswordExpired
                                                      ? Settings.AllowUserPasswordChange ==
                                                        AllowPasswordChangeValue.Never
                                                            ? AuthenticationStatus.PasswordExpired
                                                            : AuthenticationStatus.PasswordExpiredAndUserCanChange
                                                      : SecureAuthenticationStatus(rawResult.AuthenticationStatus),
                           UserInfo = rawResult.UserInfo
                       };
            }
            return ProcessAuthenticationSuccessResult(rawResult);
        }

        protected static Int32 GetWindowsPasswordExpiryPeriod()
        {
            // Opens the Winlogon key under HKLM read-only. A missing key or value gives -1, and a
            // present value is unboxed as int.
            using (var key =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", false))
            {
                if (key == null)
                {
                    return -1;
                }
                var value = key.GetValue("passwordexpirywarning");
                return value == null ? -1 : (int) value;
            }
        }

        protected bool InAccountExpiryWarningPeriod(UserPasswordInfo userPasswordInfo)
        {
            // Returns no warning when the expiry info is absent or warnings are turned off.
            if (userPasswordInfo == null || userPasswordInfo.PasswordExpiryWarning == null ||
                Settings.ShowPasswordExpiryWarning == PasswordExpiryWarningValue.DoNotWarnOfExpiredPassword)
            {
                return false;
            }

            // Example: with a configured period of 14, a DaysUntilExpiry of 10 warns and 20 does
            // not.
            if (Settings.ShowPasswordExpiryWarning ==
                PasswordExpiryWarningValue.WarnOfExpiredPasswordForDaysSettingOnly)
            {
                return userPasswordInfo.PasswordExpiryWarning.DaysUntilExpiry <=
                       Settings.PasswordExpiryWarningPeriod;
            }

            // Any other mode uses the machine's registry setting; -1, meaning not found, gives no
            // warning.
            var rootWinRegistryWarningDays =
                GetWindowsPasswordExpiryPeriod();

            if (rootWinRegistryWarningDays < 0)
            {
                return false;
            }

            return userPasswordInfo.PasswordExpiryWarning.DaysUntilExpiry <= rootWinRegistryWarningDays;
        }

        #endregion

        #endregion
    }
}
