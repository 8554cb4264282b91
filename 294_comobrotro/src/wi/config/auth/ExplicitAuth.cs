using System;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines Explicit Authentication information that is common to all 
    /// UDP, Directory, and RADIUS.
    /// </summary>
    public abstract class ExplicitAuth : AuthMethod
    {
        private AllowChangePassword passwordChangePolicy;
        private PasswordExpiryWarningPolicy passwordExpiryWarnPolicy;

        protected ExplicitAuth()
            : base(IcaAuthType.EXPLICIT, null, WIAuthType.EXPLICIT)
        {
            // The default policy never allows a password change.
            passwordChangePolicy = AllowChangePassword.NEVER;
            passwordExpiryWarnPolicy = new PasswordExpiryWarningPolicy();
        }

        /// <summary>
        /// Retrieves the password expiration policy.
        /// </summary>
        /// <returns> the password expiration policy</returns>
        public AllowChangePassword getPasswordChangePolicy()
        {
            return passwordChangePolicy;
        }

        public void setPasswordChangePolicy(AllowChangePassword pcp)
        {
            passwordChangePolicy = pcp;
        }

        /// <summary>
        /// Retrieves the policy which specifies expiration and warning for password expiry.
        /// </summary>
        /// <returns> the policy which specifies expiration and warning for password expiry</returns>
        public PasswordExpiryWarningPolicy getPasswordExpiryWarnPolicy()
        {
            return passwordExpiryWarnPolicy;
        }

        /// <summary>
        /// Null is accepted here, and Equals and GetHashCode treat a null policy the same on both
        /// sides.
        /// </summary>
        public void setPasswordExpiryWarnPolicy(PasswordExpiryWarningPolicy wpe)
        {
            this.passwordExpiryWarnPolicy = wpe;
        }

        public override bool Equals(object o)
        {
            ExplicitAuth explicitAuth = o as ExplicitAuth;
            if (explicitAuth == null)
            {
                return false;
            }
            if (!AreEqualWithNull(passwordChangePolicy, explicitAuth.passwordChangePolicy))
            {
                return false;
            }
            if (!AreEqualWithNull(passwordExpiryWarnPolicy, explicitAuth.passwordExpiryWarnPolicy))
            {
                return false;
            }
            return base.Equals(explicitAuth);
        }

        /// <summary>
        /// XOR is order-free, so two equal policy hashes cancel each other out. This only loosens
        /// the hash and keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            if (passwordChangePolicy != null)
            {
                result ^= passwordChangePolicy.GetHashCode();
            }
            if (passwordExpiryWarnPolicy != null)
            {
                result ^= passwordExpiryWarnPolicy.GetHashCode();
            }
            return result;
        }
    }
}
