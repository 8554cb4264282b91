using System;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class is the base class for all two factor authentication methods.
    /// It should not be instantiated directly. 
    /// </summary>
    public class TwoFactorAuthMethod
    {
        public string Name { get; private set; }

        public TwoFactorAuthMethod(string name)
        {
            Name = name ?? "";
        }

        /// <summary>
        /// Returns whether this object is the same as the one specified.
        /// </summary>
        /// <param name="o">
        ///         The object to compare to this one. </param>
        /// <returns> <code>true</code> if the specified object is an instance of
        ///         <code>TwoFactorAuthMethod</code> that matches this one, <code>false</code> otherwise
        /// </returns>
        public override bool Equals(Object o)
        {
            TwoFactorAuthMethod tfac = o as TwoFactorAuthMethod;
            if (tfac == null)
            {
                return false;
            }

            // Plain string equality is case-sensitive, so "SafeWord" and "safeword" differ.
            return (Name == tfac.Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

    }

    /// <summary>
    /// This class defines the SafeWord type 
    /// in two factor authentication. It represents the make user
    /// authenticate themselves in two factors during WI authentication.
    /// Note- They need to configure multiple-factor authentication
    /// to be able to use this type.
    /// </summary>
    public sealed class SafeWordAuth : TwoFactorAuthMethod
    {
        public static readonly string NAME = "SafeWord";

        public SafeWordAuth()
            : base(NAME)
        {
        }

        /// <summary>
        /// Any two instances are equal, because there is no state to compare. The hash is constant
        /// for the same reason.
        /// </summary>
        public override bool Equals(Object o)
        {
            return o is SafeWordAuth;
        }

        public override int GetHashCode()
        {
            return 0x7A81BF64 ^ NAME.GetHashCode();
        }
    }

    /// <summary>
    /// This class defines the SecurID type in two
    /// factor authentication. It represents a user
    /// authentication that requires them to authenticate themselves
    ///  in two factors during WI authentication.
    /// </summary>
    public sealed class SecurIDAuth : TwoFactorAuthMethod
    {
        public static readonly string NAME = "SecurID";
        private bool usePasswordIntegration;
        private bool useFullyQualifiedUsernames;

        public SecurIDAuth()
            : base(NAME)
        {
        }

        /// <summary>
        /// Sets whether password integration is to be used.
        /// </summary>
        public void setUsePasswordIntegration(bool value)
        {
            usePasswordIntegration = value;
        }

        /// <summary>
        /// Returns the usePasswordIntegration.
        /// </summary>
        public bool getUsePasswordIntegration()
        {
            return usePasswordIntegration;
        }

        /// <summary>
        /// Sets whether fully qualified usernames are to be used.
        /// </summary>
        public void setUseFullyQualifiedUsernames(bool value)
        {
            useFullyQualifiedUsernames = value;
        }

        /// <summary>
        /// Returns the boolean indicating whether fully qualified usernames are to be used.
        /// </summary>
        public bool getUseFullyQualifiedUsernames()
        {
            return useFullyQualifiedUsernames;
        }

        /// <summary>
        /// Compares only the two flags. Name is fixed by the constructor, so it is the same for
        /// every instance.
        /// </summary>
        public override bool Equals(Object o)
        {
            SecurIDAuth sid = o as SecurIDAuth;
            if (sid == null)
            {
                return false;
            }
            return usePasswordIntegration == sid.usePasswordIntegration && useFullyQualifiedUsernames == sid.useFullyQualifiedUsernames;
        }

        public override int GetHashCode()
        {
            // Each true flag XORs in its own constant. Equal flags give equal hashes.
            int result = 0x1BEA9F3D ^ NAME.GetHashCode();
            if (usePasswordIntegration)
            {
                result ^= 0x7237B47E;
            }
            if (useFullyQualifiedUsernames)
            {
                result ^= 0x7839BE12;
            }
            return result;
        }
    }
}
