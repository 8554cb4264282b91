using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents an IPv4 address, i.e. a 32-bit quantity conventionally displayed as 4 octets in decimal as for example 10.11.12.13.
	/// </summary>
	public class IPv4Address
	{
		/// <summary>
		/// The bitwise representation of the address.
		/// </summary>
		private int bitwiseAddress;

		/// <summary>
		/// Private constructor because instances should only be built from known-valid IP addresses.
		/// </summary>
		/// <param name="bitwiseAddress">the bitwise representation of the address.</param>
		private IPv4Address(int bitwiseAddress)
		{
			this.bitwiseAddress = bitwiseAddress;
		}

		/// <summary>
		/// Constructor from a string in the form "n.n.n.n" - decimal numbers separated by dots.
		/// Each decimal number can be from 0 to 255.
		/// </summary>
		/// <param name="address">the IP address as described above.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public IPv4Address(String address)
		{
			int[] ipaddr = Strings.parseIpAddress(address);
			if (ipaddr == null) throw new System.ArgumentException("Invalid IPv4 address");
			bitwiseAddress = (ipaddr[0] << 24) | (ipaddr[1] << 16) | (ipaddr[2] << 8) | (ipaddr[3]);
		}

		/// <summary>
		/// Masks the address with another i.e. combines them using a logical and.
		/// </summary>
		/// <param name="mask">the address to use as a mask.</param>
		/// <returns>the result, as a new IPAddress.
		/// A mask of 255.255.255.0, for example, will keep only the network part of the address
		/// and set the host part to zero.</returns>
		public IPv4Address mask(IPv4Address mask)
		{
			return new IPv4Address(bitwiseAddress & mask.bitwiseAddress);
		}

		/// <inheritdoc />
		public override string ToString()
		{
		    return ((bitwiseAddress >> 24) & 0xFF) + "." +
		           ((bitwiseAddress >> 16) & 0xFF) + "." +
		           ((bitwiseAddress >> 8) & 0xff) + "." +
		           (bitwiseAddress & 0xff);
		}

		/// <inheritdoc />
		public override bool Equals(Object o)
		{
			IPv4Address other = o as IPv4Address;
			if (other == null)
			{
				return false;
			}
			return this.bitwiseAddress == other.bitwiseAddress;
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// The XOR constant only scrambles the value; equal addresses still give equal hashes.
			return (int)(bitwiseAddress ^ 0x824F2A81);
		}
	}
}
