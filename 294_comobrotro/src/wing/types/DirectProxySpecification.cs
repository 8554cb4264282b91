namespace com.obrotro.wing.types
{
	/// <summary>
	/// A proxy server specification where the client connects through a specific proxy.
	/// Allowed types are SOCKS and HTTPS.
	/// An address must be specified.
	/// </summary>

	public sealed class DirectProxySpecification : ProxySpecification
	{
		public ProxyType ProxyType { get; private set; }
		public ServiceAddress Address { get; private set; }

		public DirectProxySpecification(ProxyType type, ServiceAddress address)
		{
			// Only SOCKS and HTTPS are accepted, and both require a non-null address; every other
			// proxy type throws.
			if (type == ProxyType.SOCKS || type == ProxyType.HTTPS)
			{
				if (address == null) throw new System.ArgumentException("No address specified for proxy type " + type);
			}
			else
			{
				throw new System.ArgumentException("Unrecognised proxy type " + type);
			}
			ProxyType = type;
			Address = address;
		}

		public override bool Equals(object o)
		{
			DirectProxySpecification options = o as DirectProxySpecification;
			if (options == null)
			{
				return false;
			}
			// Address is never null after construction, so calling Equals on it cannot fail; proxy
			// types are compared by reference.
			return Address.Equals(options.Address) && ProxyType == options.ProxyType;
		}

		public override int GetHashCode()
		{
			// XOR of the two hashes, so swapping roles never matters here since the fields have
			// different types.
			int result = 0;
			if (Address != null)
			{
				result ^= Address.GetHashCode();
			}
			result ^= ProxyType.GetHashCode();
			return result;
		}

		public override string ToString()
		{
			return ProxyType + "(" + Address + ")";
		}
	}
}
