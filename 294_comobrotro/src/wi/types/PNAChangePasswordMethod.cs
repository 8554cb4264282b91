/*
 * Holds the three PNA change-password methods as immutable singletons, named as they are written
 * in configuration, hyphens included. fromString maps text to them without regard to case and
 * returns null otherwise; Equals and GetHashCode depend only on the name.
 */
using com.obrotro.wing.util;
using System;

namespace com.obrotro.wi.types
{
	public sealed class PNAChangePasswordMethod
    {
		public static readonly PNAChangePasswordMethod DIRECT_ONLY = new PNAChangePasswordMethod("Direct-Only");
		public static readonly PNAChangePasswordMethod DIRECT_WITH_FALLBACK = new PNAChangePasswordMethod("Direct-With-Fallback");
		public static readonly PNAChangePasswordMethod PROXY = new PNAChangePasswordMethod("Proxy");

        private readonly string name;

		private PNAChangePasswordMethod(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// "direct-with-fallback" matches at the second check, while "DirectOnly" without hyphens
		/// matches none of the names and returns null.
		/// </summary>
		public static PNAChangePasswordMethod fromString(string str)
		{
			if (Strings.EqualsIgnoreCase(DIRECT_ONLY.ToString(), str))
			{
				return DIRECT_ONLY;
			}
			else if (Strings.EqualsIgnoreCase(DIRECT_WITH_FALLBACK.ToString(), str))
			{
				return DIRECT_WITH_FALLBACK;
			}
			else if (Strings.EqualsIgnoreCase(PROXY.ToString(), str))
			{
				return PROXY;
			}
			return null;
		}

		public override bool Equals(Object o)
		{
			PNAChangePasswordMethod that = o as PNAChangePasswordMethod;
			if (that == null)
			{
				return false;
			}
			return Object.Equals(this.name, that.name);
		}

		public override int GetHashCode()
		{
			// The name's hash is XORed into this seed; a null name returns the seed unchanged.
			int hash = 1791606274;
			if (this.name != null)
			{
				hash ^= this.name.GetHashCode();
			}
			return hash;
		}	
    }
}
