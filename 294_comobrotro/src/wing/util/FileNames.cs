using System.Linq;

namespace com.obrotro.wing.util
{
	/// <summary>
	/// File name checks used to decide whether a name is limited to a known extension and plain
	/// characters.
	/// </summary>
	public static class FileNames
	{
		/// <summary>
		/// Returns if a file has the given extension.
		/// </summary>
		public static bool hasExtension(string filename, string extension)
		{
			// Either "gif" or ".gif" may be passed; both are compared as ".gif".
			if(!extension.StartsWith("."))
			{
				extension = "." + extension;
			}
			int p = filename.LastIndexOf(".");
			if (p == -1) 
			{
				// not found, ext can't match
				return false;
			}
			// Takes only the text after the last dot, so "a.tar.gz" has extension ".gz"; the
			// compare is ordinal and case sensitive.
			string fileExtension = filename.Substring(p);
			return fileExtension.Equals(extension);
		}

		/// <summary>
		/// Returns if a file is safe.
		/// </summary>
		public static bool isSafe(string filename, string extension)
		{
			// The stem length depends on whether the caller gave the dot, for example "icon.png"
			// with "png" removes 4 characters and leaves "icon".
			if(extension.StartsWith("."))
			{
				return hasExtension(filename, extension) 
					&& isSafeCharsOnly(filename.Substring(0, filename.Length-extension.Length));
			}
			else
			{
				return hasExtension(filename, extension) 
					&& isSafeCharsOnly(filename.Substring(0, filename.Length-extension.Length-1));
			}
		}

		/// <summary>
		/// Returns if a string is safe characters only.
		/// Safe characters are A-Z a-z 0-9 - and _
		/// </summary>
		public static bool isSafeCharsOnly(string str)
		{
		    // An empty stem passes, so ".png" with extension "png" is accepted.
		    return str.Cast<char>().All(IsSafeChar);
		}

        /// <summary>
        /// Returns if the supplied char is a safe character.
        /// </summary>
        /// <param name="nextChar">The char to check.</param>
        /// <returns>True if and only if the supplied char is an acceptable char.</returns>
        /// <remarks>
        /// Acceptable characters are A-Z, a-z, 0-9, -, and _.
        /// </remarks>
	    private static bool IsSafeChar(char nextChar)
        {
            return (nextChar >= 'A' && nextChar <= 'Z') || 
                (nextChar >= 'a' && nextChar <= 'z') || 
                (nextChar >= '0' && nextChar <= '9') || 
                (nextChar == '-') || 
                (nextChar == '_');
        }
	}
}
