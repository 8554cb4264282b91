using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Permissions;
using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Core;
using Obrotro.Velbelia.PowerShell;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
	/// <summary>
	/// Helper tasks for executing Powershell script.
	/// </summary>
	public static class RunPowershellScript
	{

		// [PDE_BEG] RunPowershellScript_Execute

		/// <summary>
		/// Script file to run property key.
		/// </summary>
		public const string SourceFilePropertyKey = "RunPowershellScript.ScriptFile";

		/// <summary>
		/// Failure return property key.
		/// </summary>
		public const string FailurePropertyKey = "RunPowershellScript.Failure";

		/// <summary>
		/// Execute script
		/// </summary>
		/// <param name="engine">Trolley master engine providing DataStore access.</param>
		public static void Execute(Engine engine)
		{
			string sourceFile = engine.PropertyStore[SourceFilePropertyKey];

			// A null return means the script ran; the failure property is always overwritten,
			// including with null.
			string scriptFailure = Execute(sourceFile);

			#region Write source file results

			engine.PropertyStore[FailurePropertyKey] = scriptFailure;

			#endregion

		}

		/// <summary>
		/// Execute powershell script file
		/// </summary>
		/// <param name="source">Powershell script file.</param>
		/// <returns>Failure message or null if no failure.</returns>
		private static string Execute(string source)
		{
			string failureMsg = null;

			FileInfo sourceFile = new FileInfo(source);
			// The file is checked first so that a bad path gives a clear message instead of a
			// PowerShell error.
			if (!sourceFile.Exists)
			{
				failureMsg = String.Format("No such file '{0}'", source);
				VelbeliaLog.Instance.Write(LogCategory.Error, "[RunPowershellScript::Execute] {0}", failureMsg);
				return failureMsg;
			}

			IVelbeliaPowerShell ps = new VelbeliaPowerShell();

			// Change the execution policy to permit running the scripts
			VelbeliaLog.Instance.Write(LogCategory.Debug, "[RunPowershellScript::Execute] Setting execution policy for process");
			// The policy is set at Process scope only, so the machine-wide policy stays unchanged;
			// Force stops any confirmation prompt that would hang an unattended run.
			VelbeliaPSResult result = ps.Command("Set-ExecutionPolicy")
													.With("ExecutionPolicy", "RemoteSigned")
													.With("Scope", "Process")
													.With("Force", null)
													.Execute();
			// If the policy cannot be set, the script is not attempted, since it would probably be
			// blocked anyway.
			if (!result.Success)
			{
				if (result.ThrownException != null)
				{
					failureMsg = result.ThrownException.ToString();
					VelbeliaLog.Instance.Write(LogCategory.Error, "[RunPowershellScript::Execute] Exception {0}", failureMsg);
				}
				else
				{
					failureMsg = result.ToString();
					VelbeliaLog.Instance.Write(LogCategory.Error, "[RunPowershellScript::Execute] Policy set error {0}", failureMsg);
				}

				return failureMsg;
			}

			VelbeliaLog.Instance.Write(LogCategory.Debug, "[RunPowershellScript::Execute] Executing '{0}'", sourceFile.FullName);
			// The same PowerShell instance is reused so that the process-scoped policy set above
			// applies to this run.
			result = ps.Command(sourceFile.FullName).Execute();
			if (!result.Success)
			{
				if (result.ThrownException != null)
				{
					failureMsg = result.ThrownException.ToString();
					VelbeliaLog.Instance.Write(LogCategory.Error, "[RunPowershellScript::Execute] Exception {0}", failureMsg);
				}
				else
				{
					failureMsg = result.ToString();
					VelbeliaLog.Instance.Write(LogCategory.Error, "[RunPowershellScript::Execute] Script execution error {0}", failureMsg);
				}

				return failureMsg;
			}

			return failureMsg;
		}

		// [PDE_END] RunPowershellScript_Execute

	}
}
