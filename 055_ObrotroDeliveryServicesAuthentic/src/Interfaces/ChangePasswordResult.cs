/*
 * Carries the outcome of a password change and the user it concerns.
 */
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    public class ChangePasswordResult
    {
        public ChangePasswordStatus ChangePasswordStatus { get; set; }
        public UserInfo UserInfo { get; set; }
        
        /// <summary>
        /// Success is the enum's first member with value zero, so a result whose status was never
        /// set counts as a success.
        /// </summary>
        public virtual bool IsSuccess()
        {
            return ChangePasswordStatus == ChangePasswordStatus.Success;
        }
    }
}
