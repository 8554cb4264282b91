using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Backup an instances files.
	/// </summary>
	public class BackupDeployedInstanceStep : DeploymentStep
	{
		private readonly DirectoryInfo dirSource;
		private readonly DirectoryInfo dirTarget;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="featureInstance">Instance being backed up.</param>
		/// <param name="backupVersion">Version number of the backup.</param>
		public BackupDeployedInstanceStep(IFeatureInstance featureInstance, Version backupVersion)
		{
			if (featureInstance == null) throw new ArgumentNullException("featureInstance");

			// A child instance backs up its root instance's deploy folder, not a folder of its
			// own.
			dirSource = new DirectoryInfo(GetInstanceDeployFolder(featureInstance));
			dirTarget = new DirectoryInfo(featureInstance.GetInstanceBackupPath(backupVersion.ToString()));
		}

		/// <summary>
		/// Make sure source folder exists.
		/// </summary>
		public override void CheckPrerequisites()
		{
			if (!dirSource.Exists)
			{
				throw new DirectoryNotFoundException(dirSource.FullName);
			}
		}

		/// <summary>
		/// Recursively copy directory.
		/// </summary>
		/// <param name="propertyBag"></param>
		public override void Execute(IDictionary<string, object> propertyBag)
		{
			Trace.WriteLine("RecursivelyCopyDirectoryStep:Install starts");
			try
			{
				// An earlier backup for the same version is deleted first, so the target holds
				// only the current copy.
				if (dirTarget.Exists)
				{
					dirTarget.Delete(true);
				}
				dirTarget.Create();

				BackupInstanceFiles(dirSource, dirTarget);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex);
				throw;
			}
			Trace.WriteLine("RecursivelyCopyDirectoryStep:Install ends");
		}

		/// <summary>
		/// Delete folder.
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("RecursivelyCopyDirectoryStep:RollBack starts");
			// Rollback deletes the whole backup folder, including an earlier backup that Execute
			// replaced.
			dirTarget.Delete(true);
			Trace.WriteLine("RecursivelyCopyDirectoryStep:RollBack ends");
		}

		/// <summary>
		/// Copy all files and sub-directories.
		/// </summary>
		/// <param name="source">Source directory and sub directories to backup.</param>
		/// <param name="target">Backup target root directory.</param>
		private static void BackupInstanceFiles(DirectoryInfo source, DirectoryInfo target)
		{
			foreach (var folder in source.GetDirectories())
			{
				// CreateSubdirectory returns the folder if it already exists, so the walk does not
				// fail on existing folders.
				BackupInstanceFiles(folder, target.CreateSubdirectory(folder.Name));
			}

			foreach (var file in source.GetFiles())
			{
				file.CopyTo(Path.Combine(target.FullName, file.Name), true);
			}
		}

		/// <summary>
		/// Get an instances deployment folder. If this is a child instance then the data for the root instances
		/// deployment folder is returned.
		/// </summary>
		/// <param name="featureInstance">Instance to get deployment folder for.</param>
		/// <returns>Deployment folder for the given instance.</returns>
		private static string GetInstanceDeployFolder(IFeatureInstance featureInstance)
		{
			// The recursion follows ParentInstance until it reaches an instance whose parent is
			// Guid.Empty, then uses that instance's DeployFolder.
			return featureInstance.ParentInstance == Guid.Empty
				? featureInstance.Data["DeployFolder"]
				: GetInstanceDeployFolder(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
		}
	}
}
