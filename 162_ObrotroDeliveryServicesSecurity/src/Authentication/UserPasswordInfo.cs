/*
 * Password-change details attached to an authentication result. A new instance disallows password
 * change and carries no expiry warning.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Authentication
{
    [Serializable]
    public class UserPasswordInfo
    {
        public UserPasswordInfo()
        {
            CanChangePassword = false;
        }

        public bool CanChangePassword { get; set; }
        public PasswordExpiryWarning PasswordExpiryWarning { get; set; }
    }
}
