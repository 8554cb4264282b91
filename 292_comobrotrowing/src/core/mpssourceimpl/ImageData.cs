namespace com.obrotro.wing.core.mpssourceimpl
{
	using System.Collections.Generic;

	using com.obrotro.wing.core.xmlclient.types;

	/// <summary>
	/// Holds only an application's icon data, so images can be passed around without the rest of
	/// App.
	/// </summary>
	public class ImageData
	{
		/// <summary>
		/// Constructs wrapper class for application image data
		/// </summary>
		/// <param name="app">Application object from which the image data is extracted</param>
		public ImageData(App app)
		{
			// Rejects null eagerly so the failure is raised here rather than at first icon access.
			if (app == null)
			{
				throw new System.ArgumentNullException("app");
			}

			// The same list instance as the App's is stored, so changes through either object are
			// visible in both.
			this.IconData = app.IconData;
			this.FullIconData = app.FullIconData;
		}

		/// <summary>
		/// Gets an application's list of icon images (with different resolutions).
		/// </summary>
		public List<Icon> IconData { get; private set; }

		/// <summary>
		/// Gets an application's full-size icon image.
		/// </summary>
		public IcoData FullIconData { get; private set; }
	}
}
