namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// Password expiry warning options
    /// </summary>
    public enum PasswordExpiryWarningOption
    {
        /// <summary>
        /// Use the same expiry warning settings as for the Windows account
        /// </summary>
        Windows = 0,

        /// <summary>
        /// Specify the number of days before a password expires that the user is warned to change it
        /// </summary>
        Custom = 1,

        /// <summary>
        /// Never warn user about password expiry
        /// </summary>
        Never = 2,
    }

    /// <summary>
    /// Password change option
    /// </summary>
    public enum PasswordChangeOption
    {
        /// <summary>
        /// Allow users to change passwords anytime.
        /// </summary>
        Always = 0,

        /// <summary>
        /// Allow users to change passwords only when they expire.
        /// </summary>
        ExpiredOnly = 1,

        /// <summary>
        /// Disallow users to change password.
        /// </summary>
        Never = 2,
    }


}
