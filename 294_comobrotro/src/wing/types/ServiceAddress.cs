using System;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the address of a service, i.e. a host and a port.
	/// </summary>
	public sealed class ServiceAddress : ServiceLocation
	{
		/// <summary>
		/// The constant value for the Host field when the ServiceAddress is not host-specific.
		/// This indicates that a port may be used to route packets arriving on that port to exactly one destination
		/// (as opposed to for example multiple destination servers in a farm).
		/// </summary>
		public static readonly String HOST_UNSPECIFIED;

		/// <summary>
		/// The constant value for the Port field when the ServiceAddress is not port-specific.
		/// This indicates that any port may be used to route packets arriving on one of the interfaces servicing specified host.
		/// </summary>
		public static readonly int PORT_UNSPECIFIED;

        /// <summary>
        /// Returns null when the text does not parse. Without a port, the port-unspecified form is
        /// used.
        /// </summary>
        public static ServiceAddress ParseFromString(string hostAndPort)
        {
            string host;
            int? port;
            if (HostnameUtilities.TryParseHostAndPort(hostAndPort, out host, out port))
            {
                return port.HasValue ? new ServiceAddress(host, port.Value) : new ServiceAddress(host.ToString());
            }
            return null;
        }

        /// <summary>
        /// The host part of the address. This may be an IP address or a hostname.
        /// </summary>
        public string Host { get; private set; }

        /// <summary>
        /// The port part of the address.
        /// </summary>
        public int Port { get; private set; }

		/// <summary>
		/// Constructs an instance of the specified host and port.
		/// </summary>
		/// <param name="host">the host to connect to.</param>
		/// <param name="port">the port to connect to.</param>
		public ServiceAddress(String host, int port)
		{
			setHostAndPort(host, port);
		}

		/// <summary>
		/// Constructs an instance by parsing the specified host and port.
		/// </summary>
		/// <param name="host">the host to connect to.</param>
		/// <param name="port">the port to connect to, which must be all numeric (decimal) and in the range 0 to 65535 inclusive.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public ServiceAddress(String host, String port)
		{
			int portnum;
			// TryParse accepts a sign and surrounding whitespace, so " 80" passes; the range check
			// in setHostAndPort then rejects negatives.
			bool validnumber = Int32.TryParse(port, out portnum);
			if (!validnumber)
			{
				throw new ArgumentException("Port must be decimal number: " + port);
			}
			setHostAndPort(host, portnum);
		}

		/// <summary>
		/// Constructs an instance from an <c>IPv4Address</c>, to create a service that can be connected to via that IP address.
		/// </summary>
		/// <param name="ipaddress">the IPv4 address to connect to.</param>
		public ServiceAddress(IPv4Address ipaddress)
			: this(ipaddress.ToString(), PORT_UNSPECIFIED)
		{
		}

		/// <summary>
		/// Constructs an instance from a port number only.
		/// The client selects which interface(s) to route traffic from which can be serviced on the specified port.
		/// </summary>
		/// <param name="port">the port to connect to.</param>
		public ServiceAddress(int port)
			: this(HOST_UNSPECIFIED, port)
		{
		}

		/// <summary>
		/// Constructs an instance from a host only.
		/// The specific port is unspecified, that is only the host is used to route traffic.
		/// A restriction of this is that each service (protocol configuration) can be located only on one machine.
		/// </summary>
		/// <param name="host">the host to connect to.</param>
		public ServiceAddress(String host)
			: this(host, PORT_UNSPECIFIED)
		{
		}

		/// <summary>
		/// Sets the host and port after checking that they are valid.
		/// </summary>
		/// <param name="host">the host.</param>
		/// <param name="port">the port number proposed.</param>
		/// <exception cref="System.ArgumentException"></exception>
		private void setHostAndPort(String host, int port)
		{
			// A null host is allowed and means unspecified, but an empty string is rejected.
			if (host != null && host.Length == 0)
			{
				throw new ArgumentException("Host must be non-empty");
			}
			// Zero is allowed and equals PORT_UNSPECIFIED, so an explicit port 0 is
			// indistinguishable from no port.
			if (port < 0 || port > 65535)
			{
				throw new ArgumentException("Port must be between 0 and 65535 inclusive: " + port);
			}
			Host = host;
			Port = port;
		}

		/// <summary>
		/// Converts this ServiceAddress into a string suitable for passing to the core API via JavaScript.
		/// </summary>
		/// <returns>the address as a string.</returns>
		public String Address
		{
			get
			{
                // For example, host null with port 443 gives "*:443", and host "srv" with no port
                // gives "srv".
                string hostPart = Host == HOST_UNSPECIFIED ? "*" : Host;

                string portPart = (Port == PORT_UNSPECIFIED) ? "" : ":" + Port;

                return hostPart + portPart;
			}
		}

		/// <summary>
		/// Converts this ServiceAddress into a string suitable for placing in an ICA file.
		/// (Presently the same as what is in the string that is passed to the core APIs)
		/// </summary>
		/// <returns>the address as a string.</returns>
		public String toICAAddress()
		{
			return Address;
		}

		/// <summary>
		/// Converts this ServiceAddress into a readable string.
		/// </summary>
		/// <returns>the address as a string.</returns>
		public override string ToString()
		{
            // For example, host null with port 0 reads "<*>(*)", distinct from the Address form so
            // that the readable output is not mistaken for a real address.
            string hostPart = Host == HOST_UNSPECIFIED ? "<*>" : Host;
            string portPart = (Port == PORT_UNSPECIFIED) ? "(*)" : "(" + Port + ")";

            return hostPart + portPart;
		}

		/// <summary>
		/// Test for equality between objects.
		/// </summary>
		/// <param name="o">the object to be compared with.</param>
		/// <returns><c>true</c> only if the other object is a <c>ServiceAddress</c> with the same host and port as this object.</returns>
		public override bool Equals(Object o)
		{
			ServiceAddress other = o as ServiceAddress;
			if (other == null)
			{
				return false;
			}
			bool hostEqual;
			if (Host == null)
			{
				hostEqual = other.Host == null;
			}
			else
			{
				// Host names are compared without regard to case, so "Srv" equals "srv".
				hostEqual = Host.EqualsIgnoreCase(other.Host);
			}
			return hostEqual && this.Port == other.Port;
		}

		/// <summary>
		/// Get the hashcode for this object, which depends on the hash codes of the host and port.
		/// </summary>
		/// <returns>the hash code.</returns>
		public override int GetHashCode()
		{
		    // Host names are hashed without regard to case, matching Equals.
		    int hostHash = Host != HOST_UNSPECIFIED ? StringComparer.OrdinalIgnoreCase.GetHashCode(Host) : 0;
		    return Port ^ hostHash;
		}
	}
}
