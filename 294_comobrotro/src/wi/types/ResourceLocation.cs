namespace com.obrotro.wi.types
{
	using com.obrotro.wing.util;

	/// <summary>
	/// Indicates the location of a resource, such as an icon image file.
	/// </summary>
	public sealed class ResourceLocation
	{
		/// <summary>
		/// These two are the only instances, and each one's name is the text fromString accepts.
		/// </summary>
		public static readonly ResourceLocation CENTRAL = new ResourceLocation("Central");
		public static readonly ResourceLocation PRIVATE = new ResourceLocation("Private");

		private string name;

		private ResourceLocation(string name)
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
		public static ResourceLocation fromString(string str)
		{
			// The input is not trimmed, so a value with surrounding spaces, such as " Central",
			// does not match and yields null.
			if (CENTRAL.ToString().EqualsIgnoreCase(str))
			{
				return CENTRAL;
			}
			else if (PRIVATE.ToString().EqualsIgnoreCase(str))
			{
				return PRIVATE;
			}
			else
			{
				return null;
			}
		}
	}
}
