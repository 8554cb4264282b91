namespace com.obrotro.wi.types
{
	using com.obrotro.wing.util;

	/// <summary>
	/// A state that can assume a value of either Auto, On, or Off.  These options are case insensitive.
	/// </summary>
	public sealed class TriState
	{
		/// <summary>
		/// Matching uses Name, which is also what ToString returns, so "on", "ON" and "On" all give
		/// ON.
		/// </summary>
		public static TriState ON = new TriState("On");
		public static TriState OFF = new TriState("Off");
		public static TriState AUTO = new TriState("Auto");

		public string Name { get; private set; }

		private TriState(string name)
		{
			this.Name = name;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Creates an enumeration instance given a string.  This method can return null if the string is invalid.
		/// The string is case insensitive.
		/// </summary>
		public static TriState fromString(string str)
		{
			// The input is not trimmed, so padded text yields null.
			if (ON.Name.EqualsIgnoreCase(str))
			{
				return ON;
			}
            else if (OFF.Name.EqualsIgnoreCase(str))
			{
				return OFF;
			}
            else if (AUTO.Name.EqualsIgnoreCase(str))
			{
				return AUTO;
			}
			else
			{
				return null;
			}
		}
	}

}
