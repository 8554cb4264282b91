using System;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// A data object encapsulating an automatic configuration URL (PAC file) for browser proxy
	/// settings.
	/// </summary>
	public sealed class AutoConfigProxySpecification : ProxySpecification
	{
		/// <summary>
		/// Constructs a newly allocated object encapsulating an automatic configuration
		/// URL.
		/// </summary>
		/// <param name="configURL">
		/// The automatic configuration URL.
		/// </param>
		/// <exception cref="System.ArgumentException">
		/// Thrown if the given auto-config URL is null.
		/// </exception>
		public AutoConfigProxySpecification(string configURL)
		{
			// Only null is rejected; an empty URL is accepted.
			if (configURL == null)
			{
				throw new ArgumentException("Auto-config URL must be non-null");
			}
			ConfigURL = configURL;
		}
		/// <summary>
		/// Returns a non-null string giving the automatic configuration URL.
		/// </summary>
		public string ConfigURL { get; private set; }

		/// <summary>
		/// Returns the type of proxy, which is always ProxyType.SCRIPT.
		/// </summary>
		public ProxyType ProxyType
		{
			// Always SCRIPT, whatever the URL.
			get { return types.ProxyType.SCRIPT; }
		}

		public override int GetHashCode()
		{
			// ConfigURL is non-null by construction, so hashing cannot throw.
			return ConfigURL.GetHashCode();
		}

		public override bool Equals(object o)
		{
			AutoConfigProxySpecification other = o as AutoConfigProxySpecification;
			if (other == null)
			{
				return false;
			}

			// The URLs are compared case-sensitively, character by character.
			return ConfigURL == other.ConfigURL;
		}

		public override string ToString()
		{
			// Gives the proxy type text followed by the URL in parentheses.
			return types.ProxyType.SCRIPT + "(" + ConfigURL + ")";
		}
	}
}
