using System;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// A data object encapsulating an HTTP cookie from the client browser.  This is useful for RD+ breadcrumb cookie support.
	/// </summary>
	public sealed class ClientCookie
	{
		/// <summary>
		/// Name of this cookie.  Must be a maximum of 256 characters.
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// Value of this cookie.  Must be a maximum of 256 characters.
		/// </summary>
		public string Value { get; private set; }
		/// <summary>
		/// Target domain for this cookie.  Must be a maximum of 256 characters.
		/// </summary>
		public string Target { get; private set; }

		/// <summary>
		/// Construcs a newly allocated data object encapsulting an HTTP crumb cookie.
		/// </summary>
		/// <param name="name">Cookie's name.</param>
		/// <param name="value">Cookie's value.</param>
		/// <param name="target">Cookie's target domain.</param>
		public ClientCookie(string name, string value, string target)
		{
			// Null fields become empty strings, so GetHashCode and Equals never meet null.
			Name = name ?? "";
			Value = value ?? "";
			Target = target ?? "";
		}

		/// <summary>
		/// Determines if the argument matches the receiving cookie in all particulars, namely, if the hash codes of both ClientCookies
		/// are the same and the values and names of each cookie are the same.
		/// </summary>
		/// <param name="o">Object to compare with the receiving object.</param>
		/// <returns>True if all particulars match.</returns>
		public override bool Equals(object o)
		{
			ClientCookie other = o as ClientCookie;
			// The hash test is only a quick reject. Equal cookies always hash alike, so it never
			// rejects a true match.
			if (other == null || GetHashCode() != other.GetHashCode())
			{
				return false;
			}
			return Name == other.Name
						&& Value == other.Value
						&& Target == other.Target;
		}

		/// <summary>
		/// Computes a newly allocated integer describing the receiving cookie.
		/// </summary>
		/// <returns>Integer describing the receiving object.</returns>
		public override int GetHashCode()
		{
			// With XOR, swapping fields gives the same hash: name "a" with value "b" hashes like
			// name "b" with value "a". Equals still tells them apart.
			return Name.GetHashCode() ^ Value.GetHashCode() ^ Target.GetHashCode();
		}
	}
}
