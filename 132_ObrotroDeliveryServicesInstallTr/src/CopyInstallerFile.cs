using System;
using System.IO;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for copying files to Framework installer area.
	/// </summary>
	public static class CopyInstallerFile
	{

		// [PDE_BEG] Velbelia_CopyInstallerFile_Copy

		/// <summary>
		/// Source file to copy property key.
		/// </summary>
		public const string SourceFilePropertyKey = "CopyInstallerFile.SourceFile";

		/// <summary>
		/// Target folder to copy into.
		/// </summary>
		public const string TargetFolderPropertyKey = "CopyInstallerFile.TargetFolder";

		/// <summary>
		/// Framework property to set with new location, on success.
		/// </summary>
		public const string FrameworkPropertyNamePropertyKey = "CopyInstallerFile.FrameworkProperty";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "CopyInstallerFile.Failure";

		/// <summary>
		/// Copy file
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void Copy(Engine engine)
		{
			string sourceFile = engine.PropertyStore[SourceFilePropertyKey];
			string targetFolder = engine.PropertyStore[TargetFolderPropertyKey];
			string frameworkProperty = engine.PropertyStore[FrameworkPropertyNamePropertyKey];

			string copyFileFailure = Copy(sourceFile, targetFolder, frameworkProperty);

			engine.PropertyStore[FailurePropertyKey] = copyFileFailure;
		}

		/// <summary>
		/// Copy file into the Framework installer area and set framework property to point at this location.
		/// </summary>
		/// <param name="source">Source file.</param>
		/// <param name="targetFolder">Sub folder of Framework install area.</param>
		/// <param name="frameworkProperty">Framework property to set with location.</param>
		/// <returns>Failure message or null if no failure.</returns>
		private static string Copy(string source, string targetFolder, string frameworkProperty)
		{
			string failureMsg = null;

			FileInfo sourceFile = new FileInfo(source);
			if (!sourceFile.Exists)
			{
				failureMsg = String.Format("No such file '{0}'", source);
				VelbeliaLog.Instance.Write(LogCategory.Error, "[CopyInstallerFile::Copy] {0}", failureMsg);
				return failureMsg;
			}

			try
			{
				DSRegistry dsRegistry = DSRegistry.GetRegistry();
				string installDir = dsRegistry.Path.InstallDir;

				// For example, an install dir of C:\DS and a target of "Win" give C:\DS\Receiver
				// Clients\Win.
				DirectoryInfo receiverInstallersDir = new DirectoryInfo(String.Format(@"{0}\Receiver Clients\{1}", installDir, targetFolder));
				if (!receiverInstallersDir.Exists)
				{
					VelbeliaLog.Instance.Write(LogCategory.Debug, "[CopyInstallerFile::Copy] Creating folder '{0}'", receiverInstallersDir.FullName);
					receiverInstallersDir.Create();
				}

				string receiverInstallerFile = Path.Combine(receiverInstallersDir.FullName, sourceFile.Name);

				FileInfo targetFile = new FileInfo(receiverInstallerFile);
				if (targetFile.Exists)
				{
					VelbeliaLog.Instance.Write(LogCategory.Warning, "[CopyInstallerFile::Copy] Target file exists, attempting to overwrite '{0}'", targetFile.FullName);

					// A read-only target would make the overwriting CopyTo throw, so the flag is
					// cleared first.
					if (targetFile.IsReadOnly)
					{
						VelbeliaLog.Instance.Write(LogCategory.Warning, "[CopyInstallerFile::Copy] Target file marked readonly, attempting to reset");
						targetFile.IsReadOnly = false;
					}
				}

				VelbeliaLog.Instance.Write(LogCategory.Debug, "[CopyInstallerFile::Copy] Copying '{0}' to '{1}'", sourceFile.FullName, targetFile.FullName);
				sourceFile.CopyTo(targetFile.FullName, true);

				// The framework property holds a path relative to the Receiver Clients folder,
				// e.g. "Win\setup.exe", not the full path.
				string newPath = string.Format(@"{0}\{1}", targetFolder, sourceFile.Name);
				VelbeliaLog.Instance.Write(LogCategory.Debug, "[CopyInstallerFile::Copy] Setting framework property '{0}' to '{1}'", frameworkProperty, newPath);
				dsRegistry.FrameworkController.SetFrameworkProperty(frameworkProperty, newPath);
				// The property is saved only after the copy succeeds, so a failed copy never
				// points the framework at a missing file.
				dsRegistry.FrameworkController.Save();
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[CopyInstallerFile::Copy] Exception caught attempting to copy '{0}' to '{1}':{2}{3}{4}{5}",
					source, targetFolder, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				failureMsg = e.Message;
			}
			finally
			{
				// The registry is closed in every case, including after an early failure, so the
				// next call to GetRegistry starts fresh.
				DSRegistry.Close();
			}

			return failureMsg;
		}

		// [PDE_END] Velbelia_CopyInstallerFile_Copy

	}
}
