using System.Collections.Generic;
using System.Text;

using com.obrotro.wing;

namespace com.obrotro.wing
{
	/// <summary>
	/// A data object encapsulating an RAD file.  
	/// 
	/// You can access and set the file's properties using the methods <see cref="getValue"/>, <see cref="setValue"/> and <see cref="removeValue"/>.
	/// To convert this file to a the standard RAD file syntax, use the <see cref="ToString()"/> method.  Alternatively, you can use 
	/// the <see cref="ToString(ICAFile)"/> method in various scenarios to convert an <see cref="ICAFile"/> and this RAD file into a 
	/// syntactically sound textual representation.
	/// </summary>
	public sealed class RADFile
	{
		/// <summary>
		/// Returns the value of the specified value name in the receiving instance.  
		/// </summary>
		/// <param name="name">Name of value to set in the format Name=Value.  Name should not include the equal sign.</param>
		/// <returns>Returns the value if not-null if a value for the specified name has been previously defined.</returns>
		/// <exception cref="System.ArgumentException">
		/// Thrown if name is null.
		/// </exception>
		public string getValue(string name)
		{
			// A name that was never set leaves val null, so callers get null rather than an
			// exception. A null name makes SortedDictionary throw ArgumentNullException, which is
			// an ArgumentException.
			string val;
			values.TryGetValue(name, out val);
			return val;
		}

		/// <summary>
		/// Adds or replaces a value in the receiving RAD File object.
		/// 
		///  	NOTES:
		///  	Name must be non-empty and must not contain newline characters, '[', ']', '=' or null characters.
		///  	Value must not contain newline characters or null characters.  A null value is stored as an empty string.
		/// </summary>
		/// <param name="name">name, without the equals sign, of the value to set in the format "&lt;name&gt;".</param>
		/// <param name="value">value of the name being set in the format "&lt;value&gt;" or blank if not value is to be set.</param>
		/// <exception cref="System.ArgumentException">
		/// Thrown if name or value has been not specified correctly as described above.
		/// </exception>
		public void setValue(string name, string value)
		{
			// Null is turned into an empty string before validation, so validateValue never sees
			// null from here. A null value is stored and written as "Name=".
			value = value ?? "";
			// The name is checked before the value, so a call where both are bad reports the name.
			validateValueName(name);
			validateValue(value);
			// The indexer replaces an existing entry, so setting a name twice keeps only the last
			// value.
			values[name] = value;
		}

		/// <summary>
		/// Removes a value in the receiving RAD File object.  
		/// </summary>
		/// <param name="name">name, without the equals sign, of the value to remove in the format "&lt;name&gt;".</param>
		/// <exception cref="System.ArgumentException">
		/// Thrown if name is null, empty or contains illegal name characters.
		/// </exception>
		public void removeValue(string name)
		{
			// The name is validated first, so removing an illegal name throws instead of doing
			// nothing. Removing a legal name that is absent does nothing.
			validateValueName(name);
			values.Remove(name);
		}
		
		/// <summary>
		/// RAD file representation of this objects as a formatted String.
		/// </summary>
		/// <returns>A string representing a valid RAD File.</returns>
		public override string ToString()
		{
			// The section header is always written, so a file with no values still yields
			// "[RADE]\r\n". Every line ends in CRLF.
			StringBuilder buf = new StringBuilder("[RADE]\r\n");
			// SortedDictionary enumerates in key order, so the output order never depends on the
			// order of setValue calls.
			foreach (KeyValuePair<string, string> entry in values)
			{
				// Nothing is escaped. Each entry stays on one line, split at its first '=', only
				// because setValue rejects bad names and values. For example, setValue("FarmID",
				// "abc") writes "FarmID=abc\r\n".
				buf.Append(entry.Key);
				buf.Append('=');
				buf.Append(entry.Value);
				buf.Append("\r\n");
			}

			return buf.ToString();
		}

		/// <summary>
		/// Converts the given ICA file and this RAD file into a single textual representation: the text of the ICA file, if any,
		/// followed by the text of this RAD file.
		/// </summary>
		/// <param name="icaFile">An ICA file instance, may be null.</param>
		/// <returns>Textual representation of the ICA file followed by this RAD file.</returns>
		public string ToString(ICAFile icaFile)
		{
			// A null ICA file adds nothing, so the result is just the RAD section. When an ICA
			// file is given, its text always comes first.
			string icaContent = (icaFile == null) ? "" : icaFile.ToString();
			string radContent = ToString();
			return icaContent + radContent;
		}

		/// <summary>
		/// Checks the validity of the value name text encapsulated in an RAD file.  See <see cref="RADFile.setValue(string, string)"/>
		/// for a description of which names are considered valid and which names are not.
		/// </summary>
		/// <param name="name">Value name to check.</param>
		/// <exception cref="ArgumentException">If the given name cannot be validated as a legal name for an RAD file value name, or is null or empty.</exception>
		private void validateValueName(string name)
		{
			// The checks run in this order, so this order decides which message a name with
			// several faults reports.
			if (name == null)
			{
				throw new System.ArgumentException("Value names must be non-null");
			}
			if (name.Length == 0)
			{
				throw new System.ArgumentException("Value names must be non-empty");
			}
			if (containsNewline(name))
			{
				throw new System.ArgumentException("Value names must not contain newline characters");
			}
			// Brackets are kept out of names because a line starting with '[' would read like a
			// section header such as "[RADE]".
			if (name.IndexOf('[') >= 0 || name.IndexOf(']') >= 0)
			{
				throw new System.ArgumentException("Value names must not contain [ or ] characters");
			}
			// ToString separates name and value with '=', so a name holding one would split at the
			// wrong place.
			if (name.IndexOf('=') >= 0)
			{
				throw new System.ArgumentException("Value names must not contain the = character");
			}
			if (name.IndexOf('\0') >= 0)
			{
				throw new System.ArgumentException("Value names must not contain null characters");
			}
		}

		/// <summary>
		/// Checks the validity of the value text encapsulated in an RAD file.  See <see cref="RADFile.setValue(string, string)"/>
		/// for a description of which values are considered valid and which names are not.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <exception cref="ArgumentException">If the given name cannot be validated as a legal value.  This includes a null value.</exception>
		private void validateValue(string value)
		{
			// setValue turns null into an empty string before calling this, so this branch only
			// matters for other callers.
			if (value == null)
			{
				throw new System.ArgumentException("Values must be non-null");
			}
			if (containsNewline(value))
			{
				throw new System.ArgumentException("Values must not contain newline characters");
			}
			if (value.IndexOf('\0') >= 0)
			{
				throw new System.ArgumentException("Values must not contain null characters");
			}
		}

		/// <summary>
		/// Is a target character a newline character (either \n or \r), which makes it illegal for use in a value name or value.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>True if the given value is non-null and contains a newline character.</returns>
		private bool containsNewline(string value)
		{
			// CR and LF are each rejected on their own, since either one would break the
			// CRLF-separated output. A null string counts as having no newline.
			return value != null && (value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0);
		}
		
		/// <summary>
		/// Encapsulates the values of the receiving RAD file.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, string> values = new System.Collections.Generic.SortedDictionary<string, string>();

		/// <summary>
		/// Common place to look up the key name for the web-client browser that initiated a launch (e.g. IE, NN, FireFox, Safara, Opera, Chrome, Psoitive WorkSpace).
		/// </summary>
		public static readonly string VALNAME_BROWSER_NAME = "BrowserName";
		/// <summary>
		/// Common place to look up the key name for a friendly-name of an application.
		/// </summary>
		public static readonly string VALNAME_FRIENDLY_NAME = "FriendlyName";
		/// <summary>
		/// Common place to look up the key name for a command line to be launched on the client side.
		/// </summary>
		public static readonly string VALNAME_COMMAND_LINE = "CommandLine";
		/// <summary>
		/// Common place to look up the key name for an extra command line to be launched on the client side.
		/// </summary>
		public static readonly string VALNAME_EXTRA_CMD_LINE = "ExtraCmdLine";
		/// <summary>
		/// Common place to look up the key name set for an SRP Safer level [0=disabled, 1=strict mode, 2=advanced mode]
		/// </summary>
		public static readonly string VALNAME_RUN_SAFER_LEVEL = "RunSaferLevel";
		/// <summary>
		/// Common place to look up the key name for a Obrotro Wing farm ID.
		/// </summary>
		public static readonly string VALNAME_FARM_ID = "FarmID";
		/// <summary>
		/// Common place to look up the key name for application routing in a plug-in host client (e.g. in a portal).
		/// </summary>
		public static readonly string VALNAME_ROUTING = "Routing";
		/// <summary>
		/// Common place to look up the key name for the initial application.
		/// </summary>
		public static readonly string VALNAME_INITIAL_APP = "InitialApp";
		/// <summary>
		/// Common place to look up the key name for the client file operation launch ticket.
		/// </summary>
		public static readonly string VALNAME_LAUNCH_TICKET = "LaunchTicket";
		/// <summary>
		/// Common place to look up the key name for the virtual appliaction package location.
		/// </summary>
		public static readonly string VALNAME_PACKAGE_LOCATION = "PackageLocation";
		/// <summary>
		/// Common place to look up the key name for the application URL.
		/// </summary>
		public static readonly string VALNAME_SESSION_URL = "SessionURL";
		/// <summary>
		/// Common place to look up the key name for the user name.
		/// </summary>
		public static readonly string VALNAME_USER_NAME = "UserName";
		/// <summary>
		/// Common place to look up the key name for the user domain.
		/// </summary>
		public static readonly string VALNAME_DOMAIN = "Domain";
		/// <summary>
		/// Common place to look up the key name for the user domain type.
		/// </summary>
		public static readonly string VALNAME_DOMAIN_TYPE = "DomainType";
		/// <summary>
		/// Common place to look up the key name for the license type.
		/// </summary>
		public static readonly string VALNAME_LICENSE_TYPE = "LicenseType";
		/// <summary>
		/// Common place to look up the key name for removing the Rad File.
		/// </summary>
		public static readonly string VALNAME_REMOVE_RAD_FILE = "RemoveRadFile";
		
		/// <summary>
		/// Constant for interpretting boolean values in the context of RAD properties; this value is the string 'yes'.
		/// </summary>
		public static readonly string VALUE_YES = "yes";
		/// <summary>
		/// Constant for interpretting boolean values in the context of RAD properties; this value is the string 'no'.
		/// </summary>
		public static readonly string VALUE_NO = "no";
	}
}
