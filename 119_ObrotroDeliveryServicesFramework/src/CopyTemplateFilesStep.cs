using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
	/// <summary>
	/// Copies the component template files (advanced feature of the deployment)
	/// </summary>
	public class CopyTemplateFilesStep : DeploymentStep
	{

		#region Members

		/// <summary>
		/// Indicates if existing files are overwritten
		/// </summary>
		bool overwriteFiles = false;

		/// <summary>
		/// The DTO holding the iformation about the template files to copy
		/// </summary>
		protected FolderDTO TemplateFiles { get; set; }

		/// <summary>
		/// The source folder of the files to copy
		/// </summary>
		protected DirectoryInfo TemplateFolder { get; set; }

		/// <summary>
		/// The destination folder of the files to copy
		/// </summary>
		protected string TargetFolder { get; set; }

		/// <summary>
		/// The list of files that were copied (used for rollback)
		/// </summary>
		protected List<string> CopiedFiles { get; set; }

		/// <summary>
		/// The list of folders that were created (used for rollback)
		/// </summary>
		protected List<string> CreatedFolders { get; set; }

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="templateRoot">The root of all the template folders</param>
		/// <param name="templateFiles">The DTO that defines how to deploy the template</param>
		/// <param name="targetFolder">The non-variable target destination of the template</param>
		public CopyTemplateFilesStep(string templateRoot, FolderDTO templateFiles, string targetFolder)
		{
			if (string.IsNullOrEmpty(templateRoot))
				throw new ArgumentNullException("templateRoot");
			if (templateFiles == null)
				throw new ArgumentNullException("templateFiles");
			if (string.IsNullOrEmpty(targetFolder))
				throw new ArgumentNullException("targetFolder");

			TemplateFiles = templateFiles;
			// The template source is the template root combined with the DTO's Name. E.g. root
			// "C:\T" and name "Web" give "C:\T\Web".
			TemplateFolder = new DirectoryInfo(Path.Combine(templateRoot, TemplateFiles.Name));
			TargetFolder = targetFolder;
		}

		/// <summary>
		/// Constructor, used for upgrade, can overwrite existing files
		/// </summary>
		/// <param name="templateRoot">The root of all the template folders</param>
		/// <param name="templateFiles">The DTO that defines how to deploy the template</param>
		/// <param name="targetFolder">The non-variable target destination of the template</param>
		/// <param name="overwrite">Determines if existing files are overwritten</param>
		public CopyTemplateFilesStep(string templateRoot, FolderDTO templateFiles, string targetFolder, bool overwrite)
			: this(templateRoot, templateFiles, targetFolder)
		{
			// Validation and setup come from the chained constructor. Only the overwrite flag is
			// added here.
			overwriteFiles = overwrite;
		}

		/// <summary>
		/// Checks that the template folder exists
		/// </summary>
		public override void CheckPrerequisites()
		{
			// Refresh is needed because DirectoryInfo caches Exists from an earlier check. The
			// folder may have appeared or gone since construction.
			TemplateFolder.Refresh();
			if (!TemplateFolder.Exists)
			{
				throw new DirectoryNotFoundException(TemplateFolder.FullName);
			}
		}

		/// <summary>
		/// Performs the copying
		/// </summary>
		/// <param name="propertyBag">Contains parameters for building the target folder, if this step is not first in the framework</param>
		public override void Execute(IDictionary<string, object> propertyBag)
		{
			Trace.WriteLine("CopyTemplateFilesStep:Install starts");
			try
			{
				// The lists are recreated on every Execute and filled by CopyTemplateFiles.
				// Rollback therefore only sees what that call recorded, including before a
				// failure.
				CopiedFiles = new List<string>();
				CreatedFolders = new List<string>();

				TemplateFiles.CopyTemplateFiles(TemplateFolder, new DirectoryInfo(TargetFolder), CopiedFiles, CreatedFolders, overwriteFiles);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while copying the template files: " + ex);
				throw;
			}
			Trace.WriteLine("CopyTemplateFilesStep:Install ends");
		}

		/// <summary>
		/// Rolls back the copied files and newly created folders
		/// </summary>
		public override void RollBack()
		{
			Trace.WriteLine("CopyTemplateFilesStep:RollBack starts");

			// Null means Execute never ran, so there is nothing to undo.
			if (null != CopiedFiles)
			{
				//Delete the files
				foreach (var file in CopiedFiles)
				{
					SafeDeleteFile(file);
				}

				//... and delete the folders
				var reversedFolders = CreatedFolders.ToArray().Reverse();
				foreach (var folder in reversedFolders)
				{
					SafeDeleteEmptyFolder(folder);
				}
			}

			Trace.WriteLine("CopyTemplateFilesStep:RollBack ends");
		}


		/// <summary>
		/// Deletes an empty folder logging all exceptions but not rethrowing them.
		/// </summary>
		/// <param name="folder">Path to the file to delete</param>
		private static void SafeDeleteEmptyFolder(string folder)
		{
			try
			{
				Trace.WriteLine("Rolling back (deleting) folder '" + folder + "'");

				// The delete is non-recursive, so a folder that still holds other content stays
				// and only the failure is logged.
				Directory.Delete(folder, false);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while deleting a folder: " + ex);
			}
		}

		/// <summary>
		/// Deletes a file logging all exceptions but not rethrowing them.
		/// </summary>
		/// <param name="file">Path to the file to delete</param>
		private static void SafeDeleteFile(string file)
		{
			try
			{
				Trace.WriteLine("Rolling back (deleting) file '" + file + "'");

				// Errors are logged and swallowed, so one failed delete does not stop the rest of
				// the rollback.
				FileUtilities.SafeDelete(file);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("An exception occurred while deleting a template file: " + ex);
			}
		}
	}
}
