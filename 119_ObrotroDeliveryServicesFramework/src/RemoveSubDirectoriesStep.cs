using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Removes all of the sub directories of specified path (but not the path itself)
	/// </summary>
	public class RemoveSubDirectoriesStep : DeploymentStep
	{
		#region Members

		/// <summary>
		/// The path which we will remove all sub directories of
		/// </summary>
		protected string path;

		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="directoryPath">The path which we will remove all sub directories of</param>
		public RemoveSubDirectoriesStep(string directoryPath)
		{
			if (string.IsNullOrEmpty(directoryPath))
				throw new ArgumentNullException("directoryPath");

			path = directoryPath;
		}

		/// <summary>
		/// Performs the delete
		/// </summary>
		/// <param name="notUsed"></param>
		public override void Execute(IDictionary<string, object> notUsed)
		{
			Trace.WriteLine(string.Format("RemoveSubDirectoriesStep:Execute starts for path: {0}", path));

			// Only the immediate subdirectories are listed. Files directly under the path are
			// kept. A missing path throws DirectoryNotFoundException.
			var dirs = Directory.GetDirectories(path);

			foreach (var dir in dirs)
			{
				Trace.WriteLine(string.Format("\tDeleting directory: {0}", dir));
	
				// Each subdirectory is deleted recursively with all its contents. This step has no
				// rollback.
				Directory.Delete(dir, true);
			}

			Trace.WriteLine("RemoveSubDirectoriesStep:Execute ends");
		}
	}
}
