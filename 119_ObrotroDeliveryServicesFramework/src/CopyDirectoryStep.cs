using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Obrotro.DeliveryServices.Framework.Install.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Recursively copies a directory to a given path. 
	/// </summary>
	public class CopyDirectoryStep : DeploymentStep
	{
		private readonly DirectoryInfo dirSource;
		private readonly DirectoryInfo dirTarget;
		private readonly bool overwriteDestination;
		private readonly bool ignorePreReqCheck;
		#region Constructors

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="source">The directory to recursively copy.</param>
		/// <param name="target">The target directory to copy to, note that the source must have this path as a prefix,
		/// otherwise rollback cannot restore your system to its previous state</param>
		/// <param name="overwrite">Whether or not to overwrite files at the target folder (if they exist)</param>
		public CopyDirectoryStep(DirectoryInfo source, DirectoryInfo target, bool overwrite) 
		{
			if (source == null) throw new ArgumentNullException("source");
			if (target == null) throw new ArgumentNullException("target");

			dirSource = source;
			dirTarget = target;
			overwriteDestination = overwrite;
		}
		/// <summary>
		/// constructor.
		/// </summary>
		/// <param name="source">The directory to recursively copy.</param>
		/// <param name="target">The target directory to copy to, note that the source must have this path as a prefix,
		/// otherwise rollback cannot restore your system to its previous state</param>
		/// <param name="overwrite">Whether or not to overwrite files at the target folder (if they exist)</param>
		/// <param name="ignoreFoldersNotExist">Set if the folder check should ignore non-existing folders</param>
		public CopyDirectoryStep(DirectoryInfo source, DirectoryInfo target, bool overwrite, bool ignoreFoldersNotExist)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (target == null) throw new ArgumentNullException("target");

			dirSource = source;
			dirTarget = target;
			overwriteDestination = overwrite;
			ignorePreReqCheck = ignoreFoldersNotExist;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Checks that the directories exist (or not) depending on the configuration
		/// </summary>
		public override void CheckPrerequisites()
		{
			// When ignorePreReqCheck is set, both checks are skipped. A missing source then only
			// fails in Execute, when its directories are listed.
			if(!ignorePreReqCheck)
			{
				if (!dirSource.Exists)
				{
					throw new DirectoryNotFoundException(dirSource.FullName);
				}

				// An existing target is accepted only when overwriting is allowed.
				if (dirTarget.Exists && !overwriteDestination)
				{
					throw new DirectoryAlreadyExistsException(dirTarget.FullName);
				}
			}
		}

		/// <summary>
		/// Recursively copy directory.
		/// </summary>
		/// <param name="propertyBag"></param>
		public override void Execute(IDictionary<string, object> propertyBag)
		{
			Trace.WriteLine("CopyDirectoryStep:Install starts");
			try
			{
				if (!dirTarget.Exists)
				{
					dirTarget.Create();
				}

				CopyDirectoryRecursively(dirSource, dirTarget);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex);
				throw;
			}
			Trace.WriteLine("CopyDirectoryStep:Install ends");
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		public override void RollBack()
		{
		}

		#endregion

		#region Internal Implementation

		/// <summary>
		/// Subfolders are copied first, then the files at each level. Existing subfolders are
		/// reused.
		/// </summary>
		private void CopyDirectoryRecursively(DirectoryInfo source, DirectoryInfo target)
		{
			foreach (var folder in source.GetDirectories())
			{
				CopyDirectoryRecursively(folder, target.CreateSubdirectory(folder.Name));	
			}

			foreach (var file in source.GetFiles())
			{
				// With overwriteDestination false, an existing file throws IOException. Files
				// already copied stay, since rollback does nothing.
				file.CopyTo(Path.Combine(target.FullName, file.Name), overwriteDestination);
			}
		}

		#endregion
	}
}
