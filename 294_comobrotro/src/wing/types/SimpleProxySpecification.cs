namespace com.obrotro.wing.types
{
	/// <summary>
	/// A proxy server specification where the activity is effected by a specified, predefined algorithm.
	/// The allow types are:
	/// None: Straightforwardly connect to the resource directly.
	/// Auto: Use the proxy settings in the ICA connection; Use None if ICA connection has no proxy settings (ICA connections only)
	/// WpadAuto: Use the Wpad protocol on the local network to set proxy server settings (ICA connections only)
	/// Client: Honour the proxy settings sent by the client in back-end connections (back-end connections only)
	/// </summary>

	public sealed class SimpleProxySpecification : ProxySpecification
	{
		public ProxyType ProxyType { get; private set; }

		public SimpleProxySpecification(ProxyType type)
		{
			// Only these four types are accepted; SOCKS and HTTPS belong to
			// DirectProxySpecification, and SCRIPT is rejected here.
			if (type != ProxyType.NONE && type != ProxyType.AUTO && type != ProxyType.CLIENT && type != ProxyType.WPAD_AUTO)
			{
				throw new System.ArgumentException("Unrecognised proxy type " + type);
			}
			ProxyType = type;
		}

		public override bool Equals(object o)
		{
			SimpleProxySpecification options = o as SimpleProxySpecification;
			if (options == null)
			{
				return false;
			}
			// ProxyType instances are unique per name, so the reference comparison is enough.
			return ProxyType == options.ProxyType;
		}

		public override int GetHashCode()
		{
			return ProxyType.GetHashCode();
		}

		public override string ToString()
		{
			return ProxyType.ToString();
		}
	}
}
