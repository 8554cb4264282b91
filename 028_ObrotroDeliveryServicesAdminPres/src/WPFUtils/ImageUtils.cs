namespace Obrotro.DeliveryServices.Admin.Presentation.WPFUtils
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Resources;

	/// <summary>
	/// Loads the images that an assembly holds as WPF resources, for the console's node icons.
	/// </summary>
	public static class ImageUtils
	{
		private const string ApplicationPackPrefix = "pack://application:,,,/";
		private const string ComponentMarker = ";component/";

		/// <summary>
		/// Reads an image named by a pack URI such as
		/// "pack://application:,,,/Some.Assembly;Component/Images/Icon_16x16.png": the part before
		/// ";Component/" names the assembly, the rest is the resource's path in it.
		/// </summary>
		public static Bitmap GetBitmapFromPackUri(string packUri)
		{
			if (packUri == null)
			{
				throw new ArgumentNullException("packUri");
			}

			int marker = packUri.IndexOf(ComponentMarker, StringComparison.OrdinalIgnoreCase);
			if (!packUri.StartsWith(ApplicationPackPrefix, StringComparison.OrdinalIgnoreCase) || marker < 0)
			{
				throw new ArgumentException(packUri, "packUri");
			}

			string assemblyName = packUri.Substring(ApplicationPackPrefix.Length, marker - ApplicationPackPrefix.Length);
			string resourcePath = Uri.UnescapeDataString(packUri.Substring(marker + ComponentMarker.Length)).ToLowerInvariant();

			Assembly assembly = Assembly.Load(assemblyName);
			// WPF keeps an assembly's resources in "<assembly>.g.resources", keyed by their lower-case path.
			using (Stream resources = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
			{
				if (resources == null)
				{
					throw new FileNotFoundException(packUri);
				}

				using (var reader = new ResourceReader(resources))
				{
					foreach (DictionaryEntry entry in reader)
					{
						if (resourcePath.Equals((string)entry.Key, StringComparison.Ordinal))
						{
							// The bitmap keeps reading its stream, so it gets a copy of its own.
							var image = new MemoryStream();
							((Stream)entry.Value).CopyTo(image);
							return new Bitmap(image);
						}
					}
				}
			}

			throw new FileNotFoundException(packUri);
		}
	}
}
