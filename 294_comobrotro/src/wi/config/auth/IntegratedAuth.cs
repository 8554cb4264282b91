/*
 * Models integrated authentication as an AuthMethod fixed to pass-through ICA authentication and
 * single sign-on, with no two-factor method. Equality requires another IntegratedAuth with equal
 * base fields, and the hash XORs a fixed constant into the base hash.
 */
using System;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines the Integrated type of authentication.
    /// </summary>
    public sealed class IntegratedAuth : AuthMethod
    {
        public IntegratedAuth()
            : base(IcaAuthType.PASSTHROUGH, null, WIAuthType.SINGLE_SIGN_ON)
        {
        }

        public override bool Equals(Object o)
        {
            return ((o is IntegratedAuth) && base.Equals(o));
        }

        public override int GetHashCode()
        {
            return 0x1BB6A9D2 ^ base.GetHashCode();
        }
    }
}
