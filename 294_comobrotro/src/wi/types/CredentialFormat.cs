/*
 * Defines three credential formats whose names come from ConfigurationKeys, and registers each one
 * under its lowercased name in a dictionary as it is built. fromString lowercases its argument to
 * look it up, and Equals and GetHashCode depend only on the stored name.
 */
using com.obrotro.wi.config;
using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.Collections.Generic;

namespace com.obrotro.wi.types
{
	/// <summary>
	/// Types of user credential formats.
	/// </summary>
	public sealed class CredentialFormat
	{
		/// <summary>
		/// Must stay above the three instances, since static initializers run top to bottom and
		/// each constructor adds itself to this dictionary.
		/// </summary>
		private static readonly Dictionary<string, CredentialFormat> ALL_INSTANCES = new Dictionary<string, CredentialFormat>();

		public static readonly CredentialFormat ALL = new CredentialFormat(ConfigurationKeys.CredentialFormat_All);
		public static readonly CredentialFormat UPN = new CredentialFormat(ConfigurationKeys.CredentialFormat_UPN);
		public static readonly CredentialFormat DOMAIN_USERNAME = new CredentialFormat(ConfigurationKeys.CredentialFormat_DomainUsername);

		private readonly string name;

		private CredentialFormat(String name)
		{
			this.name = name;
			// Two names that differ only in case would share one key, and the later instance would
			// replace the earlier one.
			ALL_INSTANCES[name.ToLower()] = this;
		}

		public override string ToString()
		{
			return name;
		}

		public static CredentialFormat fromString(String str)
		{
			// A null argument throws on ToLower; an unknown key gives GetOrDefault's result for a
			// missing entry.
			return ALL_INSTANCES.GetOrDefault(str.ToLower());
		}

		public override bool Equals(object o)
		{
			CredentialFormat that = o as CredentialFormat;
			if (that == null)
			{
				return false;
			}
			return Object.Equals(this.name, that.name);
		}

		public override int GetHashCode()
		{
			int hash = 1653996203;
			if (this.name != null)
			{
				hash ^= this.name.GetHashCode();
			}
			return hash;
		}
	}
}
