using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Restore an instances backed up files.
	/// </summary>
	public class RestoreDeployedInstanceBackupStep : DeploymentStep
	{
		private readonly DirectoryInfo dirSource;
		private readonly DirectoryInfo dirTarget;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="featureInstance">Instance being restored.</param>
		/// <param name="restoreVersion">Version number of the backup.</param>
		public RestoreDeployedInstanceBackupStep(IFeatureInstance featureInstance, Version restoreVersion)
		{
			Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Instance '{0}', version id '{1}'", featureInstance.Id, restoreVersion));
			if (featureInstance == null) throw new ArgumentNullException("featureInstance");
			if (null == restoreVersion) throw new ArgumentNullException("restoreVersion");

			// Source and target are the reverse of the backup step: the backup folder for this
			// version is copied into the root's deploy folder.
			dirSource = new DirectoryInfo(featureInstance.GetInstanceBackupPath(restoreVersion.ToString()));
			dirTarget = new DirectoryInfo(GetInstanceDeployFolder(featureInstance));
			Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Source '{0}'", dirSource));
			Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Target '{0}'", dirTarget));
		}

		/// <summary>
		/// Make sure source folder exists.
		/// </summary>
		public override void CheckPrerequisites()
		{
			// A missing backup fails the prerequisites, so nothing is copied.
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
			Trace.WriteLine("RestoreDeployedInstanceBackupStep:Install starts");
			try
			{
				//No need to delete target folder, as copy overwrites already present files.
				Trace.WriteLine(string.Format("RestoreDeployedInstanceBackupStep: Copy files from '{0}' to '{1}'.", dirSource.FullName, dirTarget.FullName));

				//Trying to do simple copy of folder will result in an access right locking problem. Copy files instead.
				CopyFiles(dirSource, dirTarget);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while recursively copying a directory: " + ex);
				throw;
			}
			Trace.WriteLine("RestoreDeployedInstanceBackupStep:Install ends");
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		public override void RollBack()
		{
			// Files overwritten by the restore cannot be recovered here.
			Trace.WriteLine("RestoreDeployedInstanceBackupStep:RollBack starts");
			Trace.WriteLine("RestoreDeployedInstanceBackupStep:RollBack ends");
		}

		/// <summary>
		/// Copy all files and sub-directories.
		/// </summary>
		/// <param name="source">Source directory and sub directories to backup.</param>
		/// <param name="target">Backup target root directory.</param>
		private static void CopyFiles(DirectoryInfo source, DirectoryInfo target)
		{
			//Copy sub-dirs
			foreach (var folder in source.GetDirectories())
			{
				// Files in the target that are not in the backup are left in place. The copy
				// merges rather than replaces.
				CopyFiles(folder, target.CreateSubdirectory(folder.Name));
			}

			//Copy files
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
			// The recursion walks up to the instance with no parent, matching the folder the
			// backup step used.
			return featureInstance.ParentInstance == Guid.Empty
				       ? featureInstance.Data["DeployFolder"]
				       : GetInstanceDeployFolder(featureInstance.FrameworkController.GetInstance(featureInstance.ParentInstance));
		}
	}
}
