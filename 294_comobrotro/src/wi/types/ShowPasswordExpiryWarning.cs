namespace com.obrotro.wi.types
{
	using com.obrotro.wing.util;

	/// <summary>
	/// Specifies the default state of the "Show Password expiry warning" checkbox, displayed on the 
	/// logon and authentication page (Explicit Authentication only). Enumerated values are:
	/// 
	/// Never: The default state of the checkbox is off and the user will not be notified that his or 
	/// her password is about to expire
	/// 
	/// WindowsPolicy: Windows Account Password Policy will be used to determine if and within what time frame
	/// a user will be notified that his or her password is about to expire
	/// 
	/// Custom: You can specify the period (in days) before password expiry in which to warn the user.
	/// </summary>
	public sealed class ShowPasswordExpiryWarning
	{
		public static ShowPasswordExpiryWarning NEVER = new ShowPasswordExpiryWarning("Never");
		public static ShowPasswordExpiryWarning WINDOWS_POLICY = new ShowPasswordExpiryWarning("WindowsPolicy");
		public static ShowPasswordExpiryWarning CUSTOM = new ShowPasswordExpiryWarning("Custom");

		private readonly string name;

		private ShowPasswordExpiryWarning(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Creates an enumeration instance given a string.  This method can return null if the string is invalid.
		/// The string is case insensitive and may contain white space.
		/// </summary>
		public static ShowPasswordExpiryWarning fromString(string str)
		{
			// Null and empty input skip matching and fall through to the null result.
			if (!string.IsNullOrEmpty(str))
			{
				// Trimming lets " Custom " match CUSTOM. A string of only white space trims to
				// empty, matches nothing and returns null.
				str = str.Trim();
				if (NEVER.ToString().EqualsIgnoreCase(str))
				{
					return NEVER;
				}
				else if (WINDOWS_POLICY.ToString().EqualsIgnoreCase(str))
				{
					return WINDOWS_POLICY;
				}
				else if (CUSTOM.ToString().EqualsIgnoreCase(str))
				{
					return CUSTOM;
				}
			}

			return null;
		}

		/// <summary>
		/// Equality is by name rather than by reference, so two instances with the same name
		/// compare equal.
		/// </summary>
		public override bool Equals(object o)
		{
			ShowPasswordExpiryWarning pew = o as ShowPasswordExpiryWarning;
			if (object.ReferenceEquals(pew, null))
			{
				return false;
			}
			else
			{
				return (this.name == pew.name);
			}
		}

		/// <summary>
		/// The hash is derived from the same name that Equals compares, which keeps equal instances
		/// hashing alike. With a null name, only the constant is used.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 899616276;
			if (!string.ReferenceEquals(name, null))
				hash ^= name.GetHashCode();
			return hash;
		}
	}
}
