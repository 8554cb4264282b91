using System;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    /// <summary>
    /// Authentication point password options.
    /// </summary>
    public class PasswordOptions
    {
        /// <summary>
        /// Indicates when users are allowed to change their password.
        /// </summary>
        public PasswordChangeOption AllowUserToChangePassword { get; set; }

        /// <summary>
        /// To indicate if users should be notified before password expires.
        /// When the variable is true— the features is enabled. 
        /// When the variable is false— the features is disabled.
        /// </summary>
        public bool ShowPasswordExpiryWarning
        {
            get
            {
                // Derived, not stored: the warning is on only when users may change their password
                // at any time.
                return AllowUserToChangePassword == PasswordChangeOption.Always;
            }
        }

        public static PasswordExpiryWarningOption BoolToPasswordExpiryWarningOption(bool option)
        {
            return option ? PasswordExpiryWarningOption.Windows : PasswordExpiryWarningOption.Never;
        }

        public bool Equals(PasswordOptions other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Only AllowUserToChangePassword is compared, because ShowPasswordExpiryWarning is
            // computed from it.
            return other.AllowUserToChangePassword.Equals(AllowUserToChangePassword);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != typeof (PasswordOptions))
            {
                return false;
            }

            return Equals((PasswordOptions) obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return AllowUserToChangePassword.GetHashCode();
        }
    }
}
