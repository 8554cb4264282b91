namespace com.obrotro.wing.types
{
	/// <summary>
	/// A data object encapsulating a browser address.
	/// </summary>
	public class Address
	{
		/// <summary>
		/// Encapsulates the internet address of which the receiving object is concerned.
		/// </summary>
		private string addr;

		/// <summary>
		/// If non-null, encapsulates the tyoe of this address, either IPv4, IPv6 or DNS.
		/// </summary>
		private AddressType type;

		/// <summary>
		/// Constructs a newly allocated data object encapsulating the given address.  The type of address is derived from its
		/// format using <see cref="AddressType.detect"/>; it is null if the address cannot be classified.
		/// </summary>
		/// <param name="addr">The internet address to encapsulate.</param>
		/// <exception cref="System.ArgumentException">
		/// Thrown if the given address is null.
		/// </exception>
		public Address(string addr)
		{
			// Only null is rejected. An empty string is accepted and detect classifies it as DNS.
			if (addr == null)
			{
				throw new System.ArgumentException("address must be non-null");
			}
			this.addr = addr;
			// type stays null when detect cannot classify the address.
			type = AddressType.detect(addr);
		}

		/// <summary>
		/// This constructor allows the specification of an Internet address and its type.  This method does not verify that the type 
		/// is consistent with the given address.
		/// </summary>
		/// <param name="addr">Non-null internet address.</param>
		/// <param name="type">Non-null address type.</param>
		public Address(string addr, AddressType type)
		{
			if (addr == null)
			{
				throw new System.ArgumentException("address must be non-null");
			}
			this.addr = addr;
			// The type is not checked against the address, and a null type is accepted here.
			this.type = type;
		}

		/// <summary>
		/// Returns the type of this address.  
		/// </summary>
		/// <returns> Constant AddressType.IPv4, AddressType.IPv6 or AddressType.DNS.</returns>
		public AddressType getType()
		{ 
			// May return null when the type could not be detected or was passed as null.
			return type;
		}

		/// <summary>
		/// Returns a string version of this address; if the receiving object contains an IPv4 address, a string like "1.2.3.4" is returned.  
		/// If the receiving object contained an IPv6 address, a string like "::192.9.5.5" would be returned.  Finally, if the receiving
		/// object contained a DNS name, that host name would be returned.
		/// </summary>
		/// <returns>String representing this network address.</returns>
		public override string ToString()
		{
			return addr;
		}
	}
		
	/// <summary>
	/// A simple typesafe enum representing the different Internet address types: IPv4, IPv6 and DNS.
	/// </summary>
	public sealed class AddressType
	{
		/// <summary>
		/// Constant representing a DNS name.  
		/// </summary>
		public static readonly AddressType DNS = new AddressType("DNS");
		/// <summary>
		/// Constant representing an IPv4 address.  
		/// </summary>
		public static readonly AddressType IPv4 = new AddressType("IPv4");
		/// <summary>
		/// Constant representing an IPv6 address.
		/// </summary>
		public static readonly AddressType IPv6 = new AddressType("IPv6");

		/// <summary>
		/// printable form of this AddressType typesafe enum.
		/// </summary>
		private readonly string type;

		/// <summary>
		/// Constructs an AddressType with the given type.
		/// </summary>
		/// <param name="type">String text of this kind of address.</param>
		private AddressType(string type)
		{
			this.type = type;
		}
	  
		/// <summary>
		/// String representation of <c>AddressType</c>.
		/// </summary>
		/// <returns><c>String</c> identifying the address type.</returns>
		public override string ToString()
		{
			return type;
		}

		/// <summary>
		/// Parses a type name and returns an address type corresponding with that type.
		/// </summary>
		/// <param name="str">String representation of an address type.</param>
		/// <returns>The corresponding <c>AddressType</c> matching the given name exactly.  If no matching type name is found,
		/// null is returned.</returns>
		public static AddressType fromString(string str)
		{
			// The match is exact and case-sensitive. "ipv4" and null both return null.
			AddressType type = null;
			if (AddressType.DNS.ToString().Equals(str))
			{
				type = AddressType.DNS;
			}
			else if (AddressType.IPv4.ToString().Equals(str))
			{
				type = AddressType.IPv4;
			}
			else if (AddressType.IPv6.ToString().Equals(str))
			{
				type = AddressType.IPv6;
			}
			return type;
		}

		/// <summary>
		/// Parses a type name and returns an address type corresponding with that type.
		/// </summary>
		/// <param name="str">String representation of an address type.</param>
		/// <returns>The corresponding <c>AddressType</c> matching the type of the given string representation.  If the given
		/// string contains a colon or percent sign but cannot be classified as an IPv6 address, null is returned.
		/// This method returns null when the given string is null.
		/// </returns>
		public static AddressType detect(string str)
		{
			if (str == null)
			{
				return null;
			}

			// single pass over the characters to detect ipv4, ipv6 and hostname
			bool containsColonOrPercentage = false;
			bool containsDecimalDigit = false;
			bool containsAtoFHexDigit = false;
			bool containsPeriod = false;
			bool containsIllegalCharacters = false;

			// One pass records which character classes appear. The tests below then decide the
			// type from those flags alone.
			foreach (char c in str)
			{
				if (c == ':' || c == '%')
				{
					// '%' is grouped with ':' because IPv6 addresses may carry a zone suffix, as
					// in "fe80::1%4".
					containsColonOrPercentage = true;
				}
				else if (c == '.')
				{
					containsPeriod = true;
				}
				else if (char.IsDigit(c))
				{
					// char.IsDigit also accepts non-ASCII Unicode decimal digits.
					containsDecimalDigit = true;
				}
				else if ((c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f'))
				{
					containsAtoFHexDigit = true;
				}
				else
				{
					// Any letter from g to z, hyphens and spaces count as illegal. So "host.local"
					// fails the IPv4 test but still becomes DNS below.
					containsIllegalCharacters = true;
				}
			}

			bool containsLetterOrDigit = containsAtoFHexDigit || containsDecimalDigit;
			
			// Example: "::1" and "fe80::1%4" give IPv6. "fe80::1%eth0" contains 't' and 'h', so it
			// falls through and gives null.
			if (containsColonOrPercentage)
			{
				if (containsLetterOrDigit && containsIllegalCharacters == false)
				{
					return IPv6;
				}
			}

			if (containsPeriod)
			{
				if (containsDecimalDigit && containsAtoFHexDigit == false && containsIllegalCharacters == false)
				{
					return IPv4;
				}
			}

			// Anything without ':' or '%' is DNS, including the empty string and strings with
			// spaces.
			if (containsColonOrPercentage == false)
			{
				return DNS;
			}
			else
			{
				return null;
			}
		}
	}
}
