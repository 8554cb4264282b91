using System;
using System.IO;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for filesystem folder access.
	/// </summary>
	public static class FilesystemFolder
	{

		// [PDE_BEG] Velbelia_FilesystemFolder_Exists

		/// <summary>
		/// Source folder property key.
		/// </summary>
		public const string SourcePropertyKey = "FilesystemFolder.Source";

		/// <summary>
		/// Target folder property key.
		/// </summary>
		public const string TargetPropertyKey = "FilesystemFolder.Target";

		/// <summary>
		/// Folder exists result out property key.
		/// </summary>
		public const string ResultPropertyKey = "FilesystemFolder.Result";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "FilesystemFolder.Failure";

		/// <summary>
		/// Folder exists return value SUCCESS property value
		/// </summary>
		public const string SuccessPropertyValue = "1";

		/// <summary>
		/// Folder exists return value FAILURE property value
		/// </summary>
		public const string FailurePropertyValue = "0";

		/// <summary>
		/// Check presence of folder
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void Exists(Engine engine)
		{
			string folderValue = engine.PropertyStore[SourcePropertyKey];

			// The result is the string "1" or "0", not a boolean, so workflow conditions must
			// compare against those constants.
			String exists = Directory.Exists(folderValue) ? SuccessPropertyValue : FailurePropertyValue;

			engine.PropertyStore[ResultPropertyKey] = exists;
		}

		// [PDE_END] Velbelia_FilesystemFolder_Exists

		// [PDE_BEG] Velbelia_FilesystemFolder_Rename

		/// <summary>
		/// Rename folder from one name to another.
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void Rename(Engine engine)
		{
			string folderValue = engine.PropertyStore[SourcePropertyKey];
			string targetFolderValue = engine.PropertyStore[TargetPropertyKey];

			// The source and target are the same properties used by Exists and Delete, so the
			// workflow must set them before each step.
			string renameFolderFailure = Rename(folderValue, targetFolderValue);

			engine.PropertyStore[FailurePropertyKey] = renameFolderFailure;
			// The result and failure are always written together; a null failure always means "1".
			engine.PropertyStore[ResultPropertyKey] = renameFolderFailure == null ? SuccessPropertyValue : FailurePropertyValue;
		}

		/// <summary>
		/// Change folder name
		/// </summary>
		/// <param name="source">Source folder.</param>
		/// <param name="target">New name for folder.</param>
		/// <returns>Failure message or null if no failure.</returns>
		private static string Rename(string source, string target)
		{
			string failureMsg = null;

			DirectoryInfo sourceFolder = new DirectoryInfo(source);
			DirectoryInfo targetFolder = new DirectoryInfo(target);

			if (!sourceFolder.Exists)
			{
				failureMsg = String.Format("No such folder '{0}'", source);
				VelbeliaLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Rename] {0}", failureMsg);
				return failureMsg;
			}
			// The rename is refused when the target exists because DirectoryInfo.MoveTo would
			// throw rather than merge.
			if (targetFolder.Exists)
			{
				failureMsg = String.Format("Target folder already exists '{0}'", target);
				VelbeliaLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Rename] '{0}'", failureMsg);
				return failureMsg;
			}

			try
			{
				VelbeliaLog.Instance.Write(LogCategory.Debug, "[FilesystemFolder::Rename] Renaming '{0}' to '{1}'", sourceFolder.FullName, targetFolder.FullName);
				// MoveTo works only within one volume; moving to a different drive throws and the
				// error is returned as a failure message.
				sourceFolder.MoveTo(targetFolder.FullName);
			}
			catch (Exception e)
			{
				VelbeliaLog.Instance.Write(
					LogCategory.Error,
					"[FilesystemFolder::Rename] Exception caught attempting to rename '{0}' to '{1}':{2}{3}{4}{5}",
					source, target, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
				failureMsg = e.Message;
			}

			return failureMsg;
		}

		// [PDE_END] Velbelia_FilesystemFolder_Rename

		// [PDE_BEG] Velbelia_FilesystemFolder_Delete

		/// <summary>
		/// Delete folder
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void Delete(Engine engine)
		{
			string targetFolderValue = engine.PropertyStore[TargetPropertyKey];

			string deleteFolderFailure = Delete(targetFolderValue);

			engine.PropertyStore[FailurePropertyKey] = deleteFolderFailure;
			engine.PropertyStore[ResultPropertyKey] = deleteFolderFailure == null ? SuccessPropertyValue : FailurePropertyValue;
		}

		/// <summary>
		/// Delete specified folder
		/// </summary>
		/// <param name="target">Folder to delete.</param>
		/// <returns>Failure message or null if no failure.</returns>
		private static string Delete(string target)
		{
			string failureMsg = null;

			DirectoryInfo targetFolder = new DirectoryInfo(target);

			// A missing folder is not a failure, so deleting twice still gives result "1".
			if (!targetFolder.Exists)
			{
				VelbeliaLog.Instance.Write(LogCategory.Debug, "[FilesystemFolder::Delete] Target folder not found, no action: '{0}'", target);
			}
			else
			{
				try
				{
					VelbeliaLog.Instance.Write(LogCategory.Debug, "[FilesystemFolder::Delete] Deleting with recursion '{0}'", targetFolder.FullName);
					// The recursive delete removes everything below the folder; a read-only file
					// or a locked handle makes it throw part way, which can leave some contents
					// removed.
					targetFolder.Delete(true);
				}
				catch (Exception e)
				{
					VelbeliaLog.Instance.Write(
						LogCategory.Error,
						"[FilesystemFolder::Delete] Exception caught attempting to delete '{0}':{1}{2}{3}{4}",
						target, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
					failureMsg = e.Message;
				}
			}

			return failureMsg;
		}
		// [PDE_END] Velbelia_FilesystemFolder_Delete

	}
}
