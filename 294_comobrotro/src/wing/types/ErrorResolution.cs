namespace com.obrotro.wing.types
{
	/// <summary>
	/// Represents the type of a suggested resolution to error happened when requesting the service.
	/// </summary>
	public class ErrorResolution
	{
		/// <summary>
		/// Brings up a dialog suggesting the user to restart the desktop.
		/// </summary>
		public static readonly ErrorResolution RESTART_DESKTOP = new ErrorResolution("restart-desktop");

		/// <summary>
		/// Instances are only the constants; with no Equals override, comparison is by reference.
		/// </summary>
		private string resolution;

		private ErrorResolution(string resolution)
		{
			this.resolution = resolution;
		}

		public override string ToString()
		{
			return resolution;
		}
	}
}
