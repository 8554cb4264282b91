/*
 * Holds three immutable change-password strategies and maps configuration text to them by
 * comparing it with each name through Strings.EqualsIgnoreCase. Text that matches none of them
 * yields null, and equality and hashing depend on the name alone.
 */
using com.obrotro.wing.util;
using System;

namespace com.obrotro.wi.types
{
	/// <summary>
	/// Immutable allow change password strategy.
	/// </summary>
	public sealed class AllowChangePassword
	{
		private readonly String name;
		public static readonly AllowChangePassword ALWAYS = new AllowChangePassword("Always");
		public static readonly AllowChangePassword NEVER = new AllowChangePassword("Never");
		public static readonly AllowChangePassword EXPIRED_ONLY = new AllowChangePassword("ExpiredOnly");

        private AllowChangePassword(String name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Checks Always, then Never, then ExpiredOnly, and returns the first one whose name
		/// matches; any other text falls through to null.
		/// </summary>
		public static AllowChangePassword fromString(String str)
		{
			if (Strings.EqualsIgnoreCase(ALWAYS.ToString(), str))
			{
				return ALWAYS;
			}
			else if (Strings.EqualsIgnoreCase(NEVER.ToString(), str))
			{
				return NEVER;
			}
			else if (Strings.EqualsIgnoreCase(EXPIRED_ONLY.ToString(), str))
			{
				return EXPIRED_ONLY;
			}
			return null;
		}

		public override bool Equals(Object o)
		{
			AllowChangePassword that = o as AllowChangePassword;
			if (that == null)
			{
				return false;
			}
			return this.name == that.name;
		}

		public override int GetHashCode()
		{
			// The name's hash is XORed into this fixed seed; a null name returns the seed
			// unchanged.
			const int hashSeed = 1791606274;
			int hash = hashSeed;
			if (this.name != null)
			{
				hash ^= this.name.GetHashCode();
			}
			return hash;
		}
	}
}
