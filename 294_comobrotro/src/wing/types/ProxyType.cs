using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents different kinds of proxy configuration.
	/// </summary>
	public sealed class ProxyType
	{
		/// <summary>
		/// Must come before the constants, whose constructors add to it during static
		/// initialisation.
		/// </summary>
		private static readonly Dictionary<string, ProxyType> ALL_INSTANCES = new Dictionary<string, ProxyType>();

		/// <summary>
		/// ICA and back-end connections directly to HTTP(S) services
		/// </summary>
		public static readonly ProxyType NONE = new ProxyType("None");

		/// <summary>
		/// ICA connection via the ICA file, otherwise direct, for back-end connections
		/// </summary>
		public static readonly ProxyType AUTO = new ProxyType("Auto");
		/// <summary>
		/// WpadAuto is accepted by SimpleProxySpecification; the names are matched without regard
		/// to case when parsing.
		/// </summary>
		public static readonly ProxyType WPAD_AUTO = new ProxyType("WpadAuto");

		/// <summary>
		/// Connections through proxy specified by the client in its request (back-end connections only)
		/// </summary>
		public static readonly ProxyType CLIENT = new ProxyType("Client");

		/// <summary>
		/// Connection to one specified SOCKS server
		/// </summary>
		public static readonly ProxyType SOCKS = new ProxyType("SOCKS");

		/// <summary>
		/// Connection to one specified HTTPS proxy
		/// </summary>
		public static readonly ProxyType HTTPS = new ProxyType("HTTPS");

		/// <summary>
		/// JavaScript code evaluates each destination to a proxy type
		/// </summary>
		public static readonly ProxyType SCRIPT = new ProxyType("Script");

		/// <summary>
		/// The name of this proxy type.
		/// </summary>
		private readonly String type;

		private ProxyType(String type)
		{
			this.type = type;
			ALL_INSTANCES[type.ToLower()] = this;
		}

		/// <summary>
		/// Converts the supplied <paramref name="proxyTypeStr"/> String into
		/// the corresponding <c>ProxyType</c> or <c>null</c> if the supplied String does not
		/// match any of the known <c>ProxyType</c>s.
		/// </summary>
		/// <param name="proxyTypeStr">the proxy type of interest</param>
		/// <returns>the corresponding <c>ProxyType</c> instance or <c>null</c> if the supplied String
		///   is invalid</returns>
		public static ProxyType FromString(String proxyTypeStr)
		{
			// Lookup ignores case and gives null for an unknown name; a null argument throws on
			// ToLower.
			return ALL_INSTANCES.GetOrDefault(proxyTypeStr.ToLower());
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>string representation of this object</returns>
		public override string ToString()
		{
			return type;
		}
	}
}
