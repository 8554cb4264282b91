using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Used to describe the size of a generically perceived bandwitdth of the end-user for a particualar
	/// server to user communication stream.  For example, this may refer to the communication between server
	/// and cient for a Obrotro Streaming session.
	/// </summary>
	public sealed class BandwidthProfile
	{
		/// <summary>
		/// This constant represents the highest bandwidth capacity.
		/// </summary>
		public static readonly BandwidthProfile HIGH = new BandwidthProfile("High");

		/// <summary>
		/// This constant represents approximately 80% of bandwidth capacity.
		/// </summary>
		public static readonly BandwidthProfile MEDIUM_HIGH = new BandwidthProfile("MedHigh");

		/// <summary>
		/// This constant represents approximately 60% of bandwidth capacity.
		/// </summary>
		public static readonly BandwidthProfile MEDIUM = new BandwidthProfile("Med");

		/// <summary>
		/// This constant represents the lowest bandwidth capacity.
		/// </summary>
		public static readonly BandwidthProfile LOW = new BandwidthProfile("Low");

		/// <summary>
		/// String that identifies the enum value.
		/// </summary>
		private string name;

		/// <summary>
		/// Constructs a BandwidthProfile with the given name.
		/// </summary>
		/// <param name="name">Name used to identify the enumeration value.</param>
		private BandwidthProfile(string name)
		{
			// name is set only here, so each of the four constants keeps its text for good.
			this.name = name;
		}

		/// <summary>
		/// String representation of <code>BandwidthProfile</code>.
		/// </summary>
		/// <returns><code>String</code> identifying the bandwidth profile value.</returns>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Parses a bandwidth name and returns an profile corresponding with that name.
		/// </summary>
		/// <param name="str">String representation of a type of bandwidth profile.</param>
		/// <returns>The corresponding <code>BandwidthProfile</code> matching the given name exactly.  If no matching enumeration
		/// exists then a value of null is returned..</returns>
		public static BandwidthProfile fromString(string str)
		{
			BandwidthProfile profile = null;
			// The match is exact and case-sensitive: "high" returns null. "Med" and "MedHigh" stay
			// distinct because whole strings are compared. Null returns null.
			if (BandwidthProfile.HIGH.ToString().Equals(str))
			{
				profile = BandwidthProfile.HIGH;
			}
			else if (BandwidthProfile.MEDIUM_HIGH.ToString().Equals(str))
			{
				profile = BandwidthProfile.MEDIUM_HIGH;
			}
			else if (BandwidthProfile.MEDIUM.ToString().Equals(str))
			{
				profile = BandwidthProfile.MEDIUM;
			}
			else if (BandwidthProfile.LOW.ToString().Equals(str))
			{
				profile = BandwidthProfile.LOW;
			}
			return profile;
		}
	}
}
