namespace Obrotro.DeliveryServices.Security.Authentication
{
    /// <summary>
    /// This is a somewhat flattened representation of 
    /// System.IdentityModel.Selectors.UserNamePasswordValidationException
    /// </summary>
    /// <remarks>
    /// The *desired* status is always Success.
    ///  
    /// Note my justification for using these names:
    /// 
    /// Bad Username,
    /// Bad Domain,
    /// Needs Smart Card
    /// 
    /// Were much better than Failed with a generic message. Realize
    /// we should always say Authentication Failed, but we still need
    /// the argument for the dialog button.
    /// </remarks>
    public enum AuthenticationStatus
    {
        /// <summary>
        /// Login succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// Login succeeded, but it will die very very soon...
        /// </summary>
        /// <remarks>
        /// The idea is to inform the client that this data must be refreshed.
        /// </remarks>
        SuccessInExpiryPeriod,

        /// <summary>
        /// Generic for failure.
        /// </summary>
        Failed,

        /// <summary>
        /// The product is not licensed to use the authentication mechanism, or the feature has expired.
        /// </summary>
        FailedNotLicensed,

        /// <summary>
        /// Password has expired. The client should attempt to call PasswordChangeRequest for this account.
        /// </summary>
        FailedSecretExpired,

        /// <summary>
        /// Password has expired. The client must call PasswordChangeRequest for this account.
        /// </summary>
        FailedChangeExpiredSecret,

        /// <summary>
        /// Account has expired.
        /// </summary>
        FailedAccountExpired,

        /// <summary>
        /// Account is locked out.
        /// </summary>
        FailedAccountLockedOut,

        /// <summary>
        /// Account is legitimately disabled.
        /// </summary>
        FailedAccountDisabled,

        /// <summary>
        /// Account attempted to login to outside logon hours (AD enabled).
        /// </summary>
        FailedOutsideLoginHours,

        /// <summary>
        /// Account attempted to login to invalid workstation (AD enabled).
        /// </summary>
        FailedWrongWorkstation,

        /// <summary>
        /// Account must use smart card logon.
        /// </summary>
        FailedSmartcardRequired,

        /// <summary>
        /// Username is blank.
        /// </summary>
        FailedBlankUsername,

        /// <summary>
        /// Domain is invalid.
        /// </summary>
        FailedInvalidDomain,

        /// <summary>
        /// Domain is required.
        /// </summary>
        FailedMissingDomain,

        /// <summary>
        /// Attempting to change password with invalid formatted password.
        /// </summary>
        FailedInvalidCredentialFormat,

        /// <summary>
        /// Attempting to set password with invalid password.
        /// </summary>
        FailedPasswordComplexity,

        // Outcomes that only those callers name.
        PasswordMustMeetComplexityRequirements,
        AccountTemporarilyDisabled,
        InvalidLocalAccount,
        InvalidDomainAccount,
        LogonScriptError,
        PasswordNotMinimumAge,
        AuthenticationTimeExpired,
        UsernameAndPasswordAreEmpty,
        InternalFailure,
        Error = InternalFailure,
        UnexpectedError = InternalFailure,

        // The names that the callers written against the other versions of this enum use: the
        // same outcomes, under those names.
        PasswordExpiryWarning = SuccessInExpiryPeriod,
        Failure = Failed,
        InvalidCredentials = Failed,
        BadUsernameOrPassword = Failed,
        PasswordExpired = FailedSecretExpired,
        AccountPasswordExpired = FailedSecretExpired,
        PasswordExpiredAndUserCanChange = FailedChangeExpiredSecret,
        UserMustChangePasswordAtNextLogon = FailedChangeExpiredSecret,
        AccountMustChangePassword = FailedChangeExpiredSecret,
        PasswordChangeRequired = FailedChangeExpiredSecret,
        AccessTokenExpired = FailedChangeExpiredSecret,
        AccountExpired = FailedAccountExpired,
        AccountLockedOut = FailedAccountLockedOut,
        AccountDisabled = FailedAccountDisabled,
        UserAccountDisabled = FailedAccountDisabled,
        AccountInvalidLogonHours = FailedOutsideLoginHours,
        AccountLogonRestriction = FailedOutsideLoginHours,
        WorkstationRestriction = FailedWrongWorkstation,
        BlankUserName = FailedBlankUsername,
        UsernameCanNotBeEmpty = FailedBlankUsername,
        InvalidDomain = FailedInvalidDomain,
        MissingDomain = FailedMissingDomain,
        UsernameMissingDomain = FailedMissingDomain,
        CredentialsFormatError = FailedInvalidCredentialFormat,
        UsernameIllFormed = FailedInvalidCredentialFormat,
        ComplexityError = FailedPasswordComplexity,
        PasswordCanNotBeEmpty = FailedPasswordComplexity
    }
}
