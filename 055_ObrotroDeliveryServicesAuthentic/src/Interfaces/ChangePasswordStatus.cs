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
        FailedNewPasswordComplexity
    }
}
