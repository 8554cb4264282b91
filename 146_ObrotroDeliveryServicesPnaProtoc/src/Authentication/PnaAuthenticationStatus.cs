/*
 * Lists authentication outcomes with fixed integer values. Zero is success and one is success
 * within an expiry period. Two through fifteen each name a specific failure reason.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    public enum PnaAuthenticationStatus
    {
        Success = 0,
        SuccessInExpiryPeriod = 1,
        Failed = 2,
        FailedNotLicensed = 3,
        FailedSecretExpired = 4,
        FailedChangeExpiredSecret = 5,
        FailedAccountExpired = 6,
        FailedAccountLockedOut = 7,
        FailedAccountDisabled = 8,
        FailedOutsideLoginHours = 9,
        FailedWrongWorkstation = 10,
        FailedSmartcardRequired = 11,
        FailedBlankUsername = 12,
        FailedInvalidDomain = 13,
        FailedInvalidCredentialFormat = 14,
        FailedPasswordComplexity = 15
    }
}
