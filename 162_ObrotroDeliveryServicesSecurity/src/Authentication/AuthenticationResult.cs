/*
 * Holds the outcome of one authentication attempt: a status, a Windows error code, password-change
 * details and the parsed user. IsSuccess counts both Success and SuccessInExpiryPeriod as a pass.
 */
using System;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Authentication
{                      
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
            // Starts as Failed, so a result that nobody updates never reads as a success.
            AuthenticationStatus = AuthenticationStatus.Failed;
            PasswordInfo = new UserPasswordInfo();
            // An empty identity is neither a UPN nor a SAM name, so the setter leaves Username
            // empty and Domain and UpnSuffix null.
            UserInfo = new UserInfo()
                           {
                               UserIdentity = String.Empty,
                               Password = String.Empty
                           };
        }

        public AuthenticationStatus AuthenticationStatus { get; set; }
        public int WindowsErrorCode { get; set; }
        public UserPasswordInfo PasswordInfo { get; set; }
        public UserInfo UserInfo { get; set; }

        public virtual bool IsSuccess()
        {
            return (
                       AuthenticationStatus == AuthenticationStatus.Success
                       ||
                       AuthenticationStatus == AuthenticationStatus.SuccessInExpiryPeriod);
        }
    }
}
