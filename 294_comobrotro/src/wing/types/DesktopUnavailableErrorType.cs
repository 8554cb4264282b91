namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the type of the error happen when the desktop is unavailable to be connected.
	/// </summary>
	public class DesktopUnavailableErrorType
	{
		/// <summary>
		/// Instances are only the constants below; there is no fromString, Equals or GetHashCode,
		/// so comparison is by reference.
		/// </summary>
		public static readonly DesktopUnavailableErrorType NO_AVAILABLE_WORKSTATION = new DesktopUnavailableErrorType("no_available_workstation");
		public static readonly DesktopUnavailableErrorType CONNECTION_REFUSED = new DesktopUnavailableErrorType("connection_refused");
        /// <summary>
        /// Intended when the desired machine is in provisioned-maintenance mode, usually part of completing a node upgrade operation.
        /// </summary>
        public static readonly DesktopUnavailableErrorType WORKSTATION_IN_MAINTENANCE = new DesktopUnavailableErrorType("workstation_in_maintenance");
        /// <summary>
        /// Can be set by callers when there is already a power action in progress on the indicated desktop (e.g. is currently being restarted by the user).
        /// </summary>
        public static readonly DesktopUnavailableErrorType OPERATION_IN_PROGRESS = new DesktopUnavailableErrorType("operation_in_progress");

		private string error;

		/// <summary>
		/// The string passed here is what ToString returns and is the form used in responses.
		/// </summary>
		private DesktopUnavailableErrorType(string error)
		{
			this.error = error;
		}

		public override string ToString()
		{
			return error;
		}
	}
}
