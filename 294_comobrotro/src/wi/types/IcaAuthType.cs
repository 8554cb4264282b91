/*
 * Represents six ICA authentication types as immutable singletons, each identified by its name.
 * fromString tests the input against each name in declaration order with Strings.EqualsIgnoreCase
 * and returns the first match or null, so adding a type needs both a new field and a new branch
 * there. Equals compares names with Object.Equals, which tolerates a null name, and the hash XORs
 * the name's hash into a fixed seed.
 */
using com.obrotro.wing.util;

namespace com.obrotro.wi.types
{
    /// <summary>
    /// Types of ica auth methods.
    /// </summary>
    public sealed class IcaAuthType
    {
		public static readonly IcaAuthType ANONYMOUS = new IcaAuthType("Anonymous");
		public static readonly IcaAuthType EXPLICIT = new IcaAuthType("Explicit");
		public static readonly IcaAuthType SMARTCARD = new IcaAuthType("Smartcard");
        public static readonly IcaAuthType PASSTHROUGH = new IcaAuthType("PassThrough");
        public static readonly IcaAuthType SMARTCARD_PASSTHROUGH = new IcaAuthType("SmartcardPassThrough");
        public static readonly IcaAuthType KERBEROS_PASSTHROUGH = new IcaAuthType("KerberosPassThrough");


		/// <summary>
		/// Set once by the private constructor; it is the only value Equals and GetHashCode use.
		/// </summary>
		private readonly string name;

        private IcaAuthType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

		/// <summary>
		/// For example, "passthrough" matches PASSTHROUGH at the fourth check, while
		/// "SmartcardPassThrough" fails the first four and matches at the fifth, because each check
		/// compares the whole name rather than a prefix.
		/// </summary>
		public static IcaAuthType fromString(string str)
        {
            if (Strings.EqualsIgnoreCase(ANONYMOUS.ToString(), str))
            {
                return ANONYMOUS;
			}
			else if (Strings.EqualsIgnoreCase(EXPLICIT.ToString(), str))
			{
				return EXPLICIT;
			}
			else if (Strings.EqualsIgnoreCase(SMARTCARD.ToString(), str))
			{
				return SMARTCARD;
			}
			else if (Strings.EqualsIgnoreCase(PASSTHROUGH.ToString(), str))
			{
				return PASSTHROUGH;
			}
			else if (Strings.EqualsIgnoreCase(SMARTCARD_PASSTHROUGH.ToString(), str))
			{
				return SMARTCARD_PASSTHROUGH;
			}
			else if (Strings.EqualsIgnoreCase(KERBEROS_PASSTHROUGH.ToString(), str))
			{
				return KERBEROS_PASSTHROUGH;
			}
            return null;
        }

        public override bool Equals(object o)
        {
            IcaAuthType that = o as IcaAuthType;
            if (that == null)
            {
                return false;
            }
			return System.Object.Equals(this.name, that.name);
        }

        public override int GetHashCode()
        {
            // A null name leaves this seed as the hash.
            int hash = 1637218987;
            if (this.name != null)
            {
                hash ^= this.name.GetHashCode();
            }
            return hash;
        }
    }
}
