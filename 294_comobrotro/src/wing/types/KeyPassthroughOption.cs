using System;
using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents various keypassthrough options passed for ICA file.
	/// </summary>
	public sealed class KeyPassthroughOption
    {
        /// <summary>
        /// Each name comes from ICAConstants and is written unchanged to the ICA file by
        /// ToICAString.
        /// </summary>
        public static readonly KeyPassthroughOption LOCAL = new KeyPassthroughOption(ICAConstants.VALUE_KEYPASSTHROUGH_LOCAL);
        public static readonly KeyPassthroughOption REMOTE = new KeyPassthroughOption(ICAConstants.VALUE_KEYPASSTHROUGH_REMOTE);
        public static readonly KeyPassthroughOption FULL_SCREEN_ONLY = new KeyPassthroughOption(ICAConstants.VALUE_KEYPASSTHROUGH_FULLSCREENONLY);
        
        /// <summary>
        /// The name of this value.
        /// </summary>
        private readonly string name;

        private KeyPassthroughOption(String name)
        {
            this.name = name;
        }

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>string representation of this object</returns>
		public override string ToString()
		{
			return name;
		}

        public string ToICAString()
        {
            return this.name;
        }

		/// <summary>
		/// Converts the supplied <paramref name="str"/> String into
		/// the corresponding <c>KeyPassthroughOption</c> or <c>null</c> if the supplied String does not
		/// match any of the known <c>KeyPassthroughOption</c>s.
		/// </summary>
		/// <param name="str">the keypassthrough option of interest</param>
		/// <returns>the corresponding <c>KeyPassthroughOption</c> instance or <c>null</c> if the
		///   supplied String is invalid</returns>
		public static KeyPassthroughOption fromString(String str)
        {
            // Matching ignores case, and an unknown string or null gives null.
            if (Strings.EqualsIgnoreCase(LOCAL.ToString(), str))
            {
                return LOCAL;
            }

            if (Strings.EqualsIgnoreCase(REMOTE.ToString(), str))
            {
                return REMOTE;
            }

            if (Strings.EqualsIgnoreCase(FULL_SCREEN_ONLY.ToString(), str))
            {
                return FULL_SCREEN_ONLY;
            }

            return null;
        }
    }
}
