using System;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Data object encapsulating a principal account
	/// </summary>
	public class AccountInformation
	{
		/// <summary>
		/// The toString name of the object
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The type of object it should be treated as
		/// </summary>
		public AccountInfoType Type { get; private set; }
		/// <summary>
		/// Constructs an object with the specified name and tyoe
		/// </summary>
		/// <param name="name"></param>
		/// <param name="type"></param>
		public AccountInformation(string name, AccountInfoType type)
		{
			// Both checks throw ArgumentException, so Name and Type are never null afterwards.
			if (name == null)
			{
				throw new ArgumentException("name cannot be null!");
			}
			if (type == null)
			{
				throw new ArgumentException("type cannot be null!");
			}

			this.Name = name;
			this.Type = type;
		}

		public override bool Equals(object o)
		{
			AccountInformation other = o as AccountInformation;
			if (other == null)
			{
				return false;
			}

			// Type is compared with ==, which AccountInfoType does not overload, so it is a
			// reference comparison. The shared constants compare equal.
			return Name == other.Name
					&& Type == other.Type;
		}

		public override int GetHashCode()
		{
			// Both fields are non-null by construction, so hashing cannot throw.
			return Name.GetHashCode() ^ Type.GetHashCode();
		}
	}
}
