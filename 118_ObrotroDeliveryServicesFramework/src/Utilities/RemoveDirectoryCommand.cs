/*
 * Remove-DSDirectory cmdlet, which deletes a directory with all its contents, but only after a
 * file-utilities check reports that no file inside blocks exclusive access. A directory that does
 * not exist is silently ignored. Any failure, including a blocked file, is traced and written as a
 * non-terminating error.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;
using System;
using System.IO;
using System.Management.Automation;
using UF = Obrotro.DeliveryServices.Framework.Utilities.FileUtilities;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Utilities
{
	#region Directory Commands
	/// <summary>
	/// This command will remove the non-empty folder.
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
	public class RemoveDirectoryCommand : DSCmdletBase
	{
		public new const string Noun = "DSDirectory";

		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true)]
		[ValidateNotNullOrEmpty]
		public string Path { get; set; }

		protected override void ProcessRecord()
		{
			// Gives the tracer the name "Remove_DSDirectory".
			var cmdLetName = $"{VerbsCommon.Remove}_{Noun}";
			using (var tracer = CreateCmdletTracer(cmdLetName))
			{
				var dirInfo = new DirectoryInfo(Path);
				if (!dirInfo.Exists)
				{
					return;
				}
				try
				{
					string blockingFile;
					// On failure, blockingFile names the file that prevented access; it is traced
					// and carried in the thrown exception.
					if (!UF.CanGetExclusiveAccess(dirInfo, out blockingFile))
					{
						DSCmdletBase.TraceLine("Unable to get exclusive access to {0} due to file {1}", Path, blockingFile);
						throw new CannotGetExclusiveAccessException
						{
							FolderName = Path,
							FileName = blockingFile
						};
					}

					// Passing true deletes the directory recursively, including all files and
					// subfolders.
					dirInfo.Delete(true);
				}
				catch (Exception e)
				{
                    DSCmdletBase.TraceLine("{0}-{1}: {2}",VerbsCommon.Remove,Noun,e);
					var ex = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(ex);
                }
			}
		}
	}
	#endregion
}
