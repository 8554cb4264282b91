namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    /// <summary>
    /// Values are numbered implicitly from zero, so inserting or reordering members changes
    /// existing values.
    /// </summary>
    public enum ChangePasswordStatus
    {
        Success,

        OldInvalid,
        
        NewInvalid,
        NewInvalidPasswordComplexity,
        NewInvalidPasswordHistory,
        NewInvalidTooRecent,

        FailedChangePassword,

        UnknownChangePasswordFailure,
        FailedPasswordComplexity,
        FailedNewPasswordComplexity,

        // Outcomes that only those callers name.
        NotAllowed,
        NewPasswordTooShort,
        NewPasswordTooLong,

        // The names that the callers written against the other versions of this enum use: the
        // same outcomes, under those names.
        OldPasswordIncorrect = OldInvalid,
        OldPasswordMismatched = OldInvalid,
        OldPasswordIsNotValid = OldInvalid,
        InvalidOldPasswords = OldInvalid,
        NewPasswordCannotBeEmpty = NewInvalid,
        InvalidNewPasswords = NewInvalid,
        NewPasswordNotValid = NewInvalid,
        NewPasswordMustMeetComplexityRequirements = NewInvalidPasswordComplexity,
        NewPasswordCannotRepeatPreviouslyValues = NewInvalidPasswordHistory,
        NewPasswordTooWeak = FailedNewPasswordComplexity,
        InternalError = UnknownChangePasswordFailure
    }
}
