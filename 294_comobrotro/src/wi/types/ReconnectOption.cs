namespace com.obrotro.wi.types
{
	using com.obrotro.wing.util;

	/// <summary>
	/// Specifies whether this application when launched will allow the user to manually connect to, active sessions only 
	/// or all session states.  Only applies to applications that can be hosted on servers.  A null value implies use site default.
	/// </summary>
	public sealed class ReconnectOption 
	{
		/// <summary>
		/// The constructor is private, so these three are the only instances and callers may
		/// compare them by reference.
		/// </summary>
		public static readonly ReconnectOption DISCONNECTED_AND_ACTIVE = new ReconnectOption("DisconnectedAndActive");
		public static readonly ReconnectOption DISCONNECTED = new ReconnectOption("Disconnected");
		public static readonly ReconnectOption NONE = new ReconnectOption("None");

		private readonly string name;

		/// <summary>
		/// The name is both the text returned by ToString and the text fromString matches against,
		/// so changing it changes which configuration values are accepted.
		/// </summary>
		private ReconnectOption(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Creates an enumeration instance given a string.  This method can return null if the string is invalid.
		/// The string is case insensitive.
		/// </summary>
		public static ReconnectOption fromString(string str)
		{
			if (DISCONNECTED_AND_ACTIVE.ToString().EqualsIgnoreCase(str))
			{
				return DISCONNECTED_AND_ACTIVE;
			}
			else if (DISCONNECTED.ToString().EqualsIgnoreCase(str))
			{
				return DISCONNECTED;
			}
			else if (NONE.ToString().EqualsIgnoreCase(str))
			{
				return NONE;
			}
			else
			{
				// An unmatched string yields null, which callers treat as "use the site default."
				return null;
			}
		}
	}
}
