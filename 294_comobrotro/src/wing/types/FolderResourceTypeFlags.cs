using System;
using System.Collections.Generic;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the combination of folder resource type flags.
	/// </summary>
    public class FolderResourceTypeFlags
    {
        public static readonly int FOLDERS = 0x1;
        public static readonly int DESKTOPS = 0x2;
        public static readonly int APPS = 0x4;
        public static readonly int CONTENT = 0x8;
        /// <summary>
        /// ALL_KNOWN is 0xF; any bit above it counts as an unknown type in ToString.
        /// </summary>
        public static readonly int ALL_KNOWN = FOLDERS | DESKTOPS | APPS | CONTENT;
        public static readonly FolderResourceTypeFlags DesktopFolderContent = new FolderResourceTypeFlags(FOLDERS | DESKTOPS);
        public static readonly FolderResourceTypeFlags AppFolderContent = new FolderResourceTypeFlags(FOLDERS | APPS | CONTENT);

        /// <summary>
        /// Get the value of these flags
        /// </summary>
        public int Value { get; private set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">the set of type flags included in this type flag</param>
        public FolderResourceTypeFlags(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Check whether these flags include a particular type.
        /// </summary>
        /// <param name="testType">the type to test for</param>
        /// <returns>true if this includes the type, or false otherwise</returns>
        public bool includes(int testType)
        {
            // True only when every bit of testType is set in Value; a testType of 0 is always
            // included, for example new FolderResourceTypeFlags(0x3).includes(0x6) is false.
            return (testType & Value) == testType;
        }
        
		/// <summary>
		/// Returns whether this combination includes the flag for resources of type FOLDER.
		/// </summary>
		public bool getFolders()
		{
		    return includes(FOLDERS);
		}

		/// <summary>
		/// Returns whether this combination includes the flag for resources of type DESKTOP.
		/// </summary>
		public bool getDesktops()
		{
			return includes(DESKTOPS);
		}

		/// <summary>
		/// Returns whether this combination includes the flag for resources of type APPLICATION.
		/// </summary>
		public bool getApps()
		{
			return includes(APPS);
		}

		/// <summary>
		/// Returns whether this combination includes the flag for resources of type CONTENT.
		/// </summary>
		public bool getContent()
		{
			return includes(CONTENT);
		}

        /// <summary>
        /// Returns whether this combination includes the specified one.
        /// </summary>
        /// <param name="flags">combination to check for</param>
        /// <returns>true if this includes the combination, or false otherwise</returns>
        public bool includes(FolderResourceTypeFlags flags)
        {
            return includes(flags.Value);
        }

        /// <summary>
        /// Get the string representation.
        /// </summary>
        /// <returns>string representation</returns>
        public override string ToString()
        {
            List<string> parts = new List<string>();
            if (includes(FOLDERS))
            {
                parts.Add("Folders");
            }
            if (includes(DESKTOPS))
            {
                parts.Add("Desktops");
            }
            if (includes(APPS))
            {
                parts.Add("Apps");
            }
            if (includes(CONTENT))
            {
                parts.Add("Content");
            }
            // Any value above 0xF has a bit beyond the known flags and is reported as "Other". A
            // negative Value also sets bits beyond 0xF, but it is less than 0xF, so it gets no
            // "Other".
            if (Value > ALL_KNOWN)
            {
                parts.Add("Other");
            }
            // With no flags set, the result is an empty string; 0x5, for example, gives "Folders |
            // Apps".
            return String.Join(" | ", parts.ToArray());
        }
    
        /// <summary>
        /// Get the hash code.
        /// </summary>
        /// <returns>the hash code of a specfic style flag</returns>
        public override int GetHashCode()
        {
            // Equal values give equal hashes, consistent with Equals comparing Value only.
            return 13 * Value;
        }

        /**
         * Test for equality with another object.
         */
        public override bool Equals(Object o)
        {
            FolderResourceTypeFlags other = o as FolderResourceTypeFlags;
            if (other == null)
            {
                return false;
            }
            return (Value == other.Value);
        }
   }
}
