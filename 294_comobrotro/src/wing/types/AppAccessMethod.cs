using com.obrotro.wing.util;

namespace com.obrotro.wing.types
{
	/// <summary>
	/// A simple typesafe enum representing the different methods that are supported when accessing an application.  Currently,
	/// there are two mechanisms available to access an application: raw Remote ICA or streaming of application.
	/// 
	/// The canonical String representation of each of these methods is considered the text returned from the <see cref="System.Object.ToString()"/> method.
	/// The following table lists the canonical forms of the each of the access methods:
	/// <para>
	/// <tb><th>Access Method</th><th>Canonical String Representation</th></tb>
	/// <tb><td><see cref="AppAccessMethod.REMOTE">Remote All Functionality ICA</see></td><td>"Remote"</td></tb>
	/// <tb><td><see cref="AppAccessMethod.RDPREMOTEONLY">Remote RDP Only</see></td><td>"RDPOnly"</td></tb>
	/// <tb><td><see cref="AppAccessMethod.STREAMING">Streaming</see></td><td>"Streaming"</td></tb>
	/// </para>
	/// </summary>
	public sealed class AppAccessMethod
	{
		/// <summary>
		/// Indicates that an application is to be launched by streaming the client in memory and locally caching the application.
		/// </summary>
		public static readonly AppAccessMethod STREAMING = new AppAccessMethod("Streaming");
		/// <summary>
		/// Indicates that an application is to be launched via raw ICA services through any HTML/Internet browser that has the Client installed.
		/// </summary>
		public static readonly AppAccessMethod REMOTE = new AppAccessMethod("Remote");
        /// <summary>
        /// Indicates that an application is to be launched using the remote desktop experience in Receiver.
        /// </summary><remarks><seealso cref="AppType.urlLaunchMethod"/> is relevant when Receiver is required.</remarks>
		public static readonly AppAccessMethod RDPREMOTEONLY = new AppAccessMethod("RDPOnly");

		/// <summary>
		/// printable form of this AppAccessMethod typesafe enum.
		/// </summary>
		private readonly string name;

		/// <summary>
		/// Constructs a newly allocated object representing the given access method.
		/// </summary>
		/// <param name="name">the printable form of the AppAccessMethod
		/// </param>
		private AppAccessMethod(string name)
		{
			// The constructor is private, so STREAMING, REMOTE and RDPREMOTEONLY are the only
			// instances and compare by reference.
			this.name = name;
		}


		/// <summary>
		/// Returns a string representation of this object which corresponds directly to the constructor argument passed
		/// to the constructor.  For example, <see cref="AppAccessMethod.REMOTE"/> returns "Remote" and <see cref="AppAccessMethod.STREAMING"/>
		/// returns "Streaming".
		/// </summary>
		/// <returns>Non-empty string representing this access method.</returns>
		public override string ToString()
		{
			// This text is what fromString matches against. Renaming a constant changes which
			// input strings parse to it.
			return name;
		}

		/// <summary>
		/// Converts a string containing the string representation (name) of a  access method into its typesafe representation as an object.
		/// The String argument is compared to the results of the <see cref="ToString()"/> method for each constant in the <see cref="AppAccessMethod"/>
		/// class.  Exact, case-insensitive matches are converted to the corresponding AppAccessMethod object.
		/// </summary>
		/// <param name="str">a string representation of a access method name</param>
		/// <returns>an object representing the access method given by the .
		/// argument, or null if there is no access method with this name.</returns>
		public static AppAccessMethod fromString(string str)
		{
			// The names are distinct, so the order of these checks does not affect the result. An
			// unknown name or null returns null.
			if (Strings.EqualsIgnoreCase(AppAccessMethod.STREAMING.ToString(), str))
			{
				return AppAccessMethod.STREAMING;
			}
			if (Strings.EqualsIgnoreCase(AppAccessMethod.REMOTE.ToString(), str))
			{
				return AppAccessMethod.REMOTE;
			}
			if (Strings.EqualsIgnoreCase(AppAccessMethod.RDPREMOTEONLY.ToString(), str))
			{
				return AppAccessMethod.RDPREMOTEONLY;
			}
			return null;
		}
	}
	
}
