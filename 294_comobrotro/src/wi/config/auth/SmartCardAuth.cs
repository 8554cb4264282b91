/*
 * Models smart-card authentication as an AuthMethod fixed to smart-card ICA authentication and
 * certificate WI authentication, with no two-factor method. Equality requires another
 * SmartCardAuth, and the hash XORs a constant into the base hash.
 */
using System;
using com.obrotro.wi.types;
using com.obrotro.wingmgmt.api.site;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// This class defines the SmartCard type of authentication.
    /// </summary>
    public sealed class SmartCardAuth : AuthMethod
    {

        public SmartCardAuth()
            : base(IcaAuthType.SMARTCARD, null, WIAuthType.CERTIFICATE)
        {
        }

        public override bool Equals(Object o)
        {
            return ((o is SmartCardAuth) && base.Equals(o));
        }

        public override int GetHashCode()
        {
            return 0x71A24A91 ^ base.GetHashCode();
        }
    }
}
